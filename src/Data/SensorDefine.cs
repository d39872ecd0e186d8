using System;

namespace GPSLoggerVideoLink3.Data
{
    /// <summary>
    /// How the point of a G-sensor design is drawn, one entry per zoom level (index zoom - 1).
    /// sensorLength is the radius of full scale; sensorMode 4 is a 4 G scale.
    /// </summary>
    public class SensorDefine
    {
        public int[] sensorLength = new int[3];
        public int[] sensorCenterPosX = new int[3];
        public int[] sensorCenterPosY = new int[3];
        public int[] sensorMode = new int[3];
    }
}
