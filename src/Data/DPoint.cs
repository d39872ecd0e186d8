using System;

namespace GPSLoggerVideoLink3.Data
{
    /// <summary>
    /// A point in degrees: X the longitude, Y the latitude.
    /// </summary>
    [Serializable]
    public class DPoint
    {
        public double X;
        public double Y;

        public DPoint(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
