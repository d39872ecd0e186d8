using System;

namespace GPSLoggerVideoLink3.Data
{
    /// <summary>
    /// How the needle and number of a speed meter design are drawn, one entry per zoom level
    /// (index zoom - 1), in pixels of that level's image.
    /// </summary>
    public class MeterDefine
    {
        public int[] lineLongLength = new int[3];
        public int[] lineShortLength = new int[3];
        public int[] lineSize = new int[3];
        public int[] startAngle = new int[3];
        public int[] topSpeedAngle = new int[3];
        /// <summary>
        /// Red, green and blue of the needle.
        /// </summary>
        public int[] lineColor = new int[3];
        public int[] topSpeed = new int[3];
        public int[] lineCenterPosX = new int[3];
        public int[] lineCenterPosY = new int[3];
        public int[] meterCharPosX = new int[3];
        public int[] meterCharPosY = new int[3];
    }
}
