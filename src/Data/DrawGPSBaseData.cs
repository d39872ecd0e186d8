using System;

namespace GPSLoggerVideoLink3.Data
{
    /// <summary>
    /// The bounds, centre and scale that GPSDrawData.getDrawBaseData works out for a map, in
    /// millionths of a degree.
    /// </summary>
    public class DrawGPSBaseData
    {
        public long minX;
        public long maxX;
        public long minY;
        public long maxY;
        public float midX;
        public float midY;
        public float scale;
        public float scaleX;
        public float scaleY;
        public long workX;
        public long workY;
        public long aveX;
        public long aveY;
        /// <summary>
        /// Set when a southern latitude was folded, so a pixel can be turned back into degrees.
        /// </summary>
        public bool isSouthLatitude;
    }
}
