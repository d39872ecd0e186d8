using System;

namespace GPSLoggerVideoLink3.Data
{
    /// <summary>
    /// A control or sector line between two points in degrees (X the longitude, Y the latitude).
    /// </summary>
    public class LineInfo
    {
        public double gpsPointStartX;
        public double gpsPointStartY;
        public double gpsPointEndX;
        public double gpsPointEndY;
    }
}
