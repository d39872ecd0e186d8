using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using GPSLoggerVideoLink3.Common;
using GPSLoggerVideoLink3.Data;
using GPSLoggerVideoLink3.Window;

namespace GPSLoggerVideoLink3.Tests
{
    /// <summary>
    /// Writes made-up logs of a round track of 100 m radius, driven anticlockwise from the east
    /// side, 5 samples a second, slowing twice a lap (60 to 100 km/h), and builds projects from
    /// them the way the main window does.
    /// </summary>
    public static class TrackMaker
    {
        public const double CENTRE_LAT = 35.0;
        public const double CENTRE_LON = 139.0;
        public const double RADIUS = 100.0;
        private const double METRES_A_DEGREE = 111320.0;

        public static string newFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "gpslink-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// The speed in m/s at an angle of the track.
        /// </summary>
        private static double speedAt(double angle)
        {
            return 22.0 - 6.0 * Math.Cos(2 * angle);
        }

        /// <summary>
        /// NMEA rows of 12 fields (hhmmss times, 5 a second) starting at startAngle (radians);
        /// the speed grows evenly by speedGain of itself from the first row to the last.
        /// </summary>
        public static List<string> nmeaRows(int seconds, double startAngle, bool fractionTimes = false, double speedFactor = 1, double speedGain = 0)
        {
            List<string> rows = new List<string>();
            double angle = startAngle;
            DateTime time = new DateTime(2026, 12, 13, 12, 0, 0);
            for (int i = 0; i < seconds * 5; i++)
            {
                double speed = speedAt(angle) * speedFactor * (1 + speedGain * i / (seconds * 5));
                double lat = CENTRE_LAT + RADIUS * Math.Sin(angle) / METRES_A_DEGREE;
                double lon = CENTRE_LON + RADIUS * Math.Cos(angle) / (METRES_A_DEGREE * Math.Cos(CENTRE_LAT * Math.PI / 180));
                string clock = fractionTimes ? time.ToString("HHmmss.fff") : time.ToString("HHmmss");
                rows.Add(string.Join(",", "$GPRMC", clock, "A", nmea(lat, 2), "N", nmea(lon, 3), "E",
                    (speed / 0.514444).ToString("0.00", CultureInfo.InvariantCulture), "0.0", time.ToString("ddMMyy"), "", ""));
                angle += speed * 0.2 / RADIUS;
                time = time.AddMilliseconds(200);
            }
            return rows;
        }

        private static string nmea(double degree, int digits)
        {
            int whole = (int)degree;
            double minutes = (degree - whole) * 60;
            return whole.ToString(new string('0', digits)) + minutes.ToString("00.000000", CultureInfo.InvariantCulture);
        }

        public static string writeLog(string folder, string name, int seconds, double startAngle, double speedFactor = 1, double speedGain = 0)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllLines(path, nmeaRows(seconds, startAngle, false, speedFactor, speedGain));
            return path;
        }

        /// <summary>
        /// A short test video made with ffmpeg.
        /// </summary>
        public static string makeVideo(string folder, string name, int width, int height)
        {
            string path = Path.Combine(folder, name);
            using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("ffmpeg",
                "-v error -y -f lavfi -i testsrc=size=" + width + "x" + height + ":rate=30 -t 2 -pix_fmt yuv420p \"" + path + "\"") { UseShellExecute = false }))
            {
                process.WaitForExit();
            }
            return path;
        }

        /// <summary>
        /// The point in degrees (X the longitude) at an angle and a distance from the centre.
        /// </summary>
        public static DPoint pointAt(double angle, double distance)
        {
            return new DPoint(CENTRE_LON + distance * Math.Cos(angle) / (METRES_A_DEGREE * Math.Cos(CENTRE_LAT * Math.PI / 180)),
                              CENTRE_LAT + distance * Math.Sin(angle) / METRES_A_DEGREE);
        }

        /// <summary>
        /// A line across the track at an angle, from 20 m inside to 20 m outside.
        /// </summary>
        public static LineInfo lineAt(double angle)
        {
            DPoint start = pointAt(angle, RADIUS - 20);
            DPoint end = pointAt(angle, RADIUS + 20);
            return new LineInfo { gpsPointStartX = start.X, gpsPointStartY = start.Y, gpsPointEndX = end.X, gpsPointEndY = end.Y };
        }

        /// <summary>
        /// The map pixel of a point in degrees on the main window's map.
        /// </summary>
        public static Point mapPixel(MainWindow window, DPoint point)
        {
            ArrayList rows = window.prjData.gpsTrajectory.Count > 0 ? window.prjData.gpsTrajectory : window.prjData.gpsTrajectory2;
            DrawGPSBaseData baseData = GPSDrawData.drawBaseData_Initialize();
            bool isWest = false;
            bool isSouth = false;
            using (Bitmap image = new Bitmap(window.map.Width, window.map.Height))
            using (Graphics g = Graphics.FromImage(image))
            {
                foreach (ArrayList log in new ArrayList[] { window.prjData.gpsTrajectory, window.prjData.gpsTrajectory2 })
                {
                    if (log.Count > 0)
                    {
                        baseData = GPSDrawData.getDrawBaseData(g, log, baseData, 5, 3, true, ref isWest, ref isSouth);
                    }
                }
            }
            string[] nmeaText = GPSAnalyze.convLatLongtoNMEA(point, false, false);
            string[] sample = { "", "", "", nmeaText[1], "N", nmeaText[0], "E" };
            return GPSDrawData.GetBitMapPosition(baseData, new Point(window.map.Width, window.map.Height), sample, true);
        }

        /// <summary>
        /// Clicks a line across the track at an angle on the main window's map.
        /// </summary>
        public static void clickLine(MainWindow window, double angle)
        {
            window.addLinePoint(mapPixel(window, pointAt(angle, RADIUS - 20)));
            window.addLinePoint(mapPixel(window, pointAt(angle, RADIUS + 20)));
        }

        /// <summary>
        /// A main window with both logs (about three laps each), the control line at angle 0 and
        /// a sector line half way round, clicked on the map as a user does.
        /// </summary>
        public static MainWindow splitWindow(string folder, bool withSecondLog = true)
        {
            MainWindow window = new MainWindow();
            window.Show();
            window.openGpsLog(writeLog(folder, "log1.txt", 100, -0.3), true);
            if (withSecondLog)
            {
                window.openGpsLog(writeLog(folder, "log2.txt", 100, -0.5), false);
            }
            clickLine(window, 0);
            clickLine(window, Math.PI);
            return window;
        }
    }
}
