using System;
using System.Collections;
using System.Globalization;
using GPSLoggerVideoLink3.Data;

namespace GPSLoggerVideoLink3.Common
{
    /// <summary>
    /// Coordinate conversions between NMEA text and degrees, and the split of a log into laps
    /// and sectors at the control and sector lines. A lap row holds the data name (2), lap
    /// number (3), date (4), start time (5), lap time (6), max speed in km/h (7), distance in km
    /// (8) and the lap's first and last sample (9, 10).
    /// </summary>
    public class GPSAnalyze
    {
        /// <summary>
        /// The sector marker of the lap list for a sector that does not exist.
        /// </summary>
        public const string NO_SECTOR = "       -";

        /// <summary>
        /// Fields 3-6 of a sample (ddmm.mmmmmm, N/S, dddmm.mmmmmm, E/W) as degrees, X the
        /// longitude. South and west are folded as the map does (90 - v, 180 - v) and set the
        /// flags.
        /// </summary>
        public static DPoint convNMEAtoLatLong(string[] data, ref bool isSouth, ref bool isWest)
        {
            double latitude = convNMEAtoDegree(data[3]);
            double longitude = convNMEAtoDegree(data[5]);
            isSouth = "S".Equals(data[4]);
            isWest = "W".Equals(data[6]);
            if (isSouth)
            {
                latitude = 90.0 - latitude;
            }
            if (isWest)
            {
                longitude = 180.0 - longitude;
            }
            return new DPoint(longitude, latitude);
        }

        /// <summary>
        /// The reverse of convNMEAtoLatLong: [0] the longitude (dddmm.mmmmmm) for field 5, [1]
        /// the latitude (ddmm.mmmmmm) for field 3.
        /// </summary>
        public static string[] convLatLongtoNMEA(DPoint point, bool isSouth, bool isWest)
        {
            double longitude = isWest ? 180.0 - point.X : point.X;
            double latitude = isSouth ? 90.0 - point.Y : point.Y;
            return new string[] { convDegreetoNMEA(longitude, "000"), convDegreetoNMEA(latitude, "00") };
        }

        /// <summary>
        /// Reads ddmm.ffffff as the map does: the fraction of a minute is taken as six digits.
        /// </summary>
        private static double convNMEAtoDegree(string value)
        {
            string[] parts = value.Split('.');
            double degrees = double.Parse(parts[0].Substring(0, parts[0].Length - 2), CultureInfo.InvariantCulture);
            double minutes = double.Parse(parts[0].Substring(parts[0].Length - 2), CultureInfo.InvariantCulture);
            double fraction = (parts.Length > 1) ? double.Parse(parts[1], CultureInfo.InvariantCulture) * 1E-06 : 0;
            return degrees + (minutes + fraction) / 60.0;
        }

        private static string convDegreetoNMEA(double degree, string degreeFormat)
        {
            long microMinutes = (long)Math.Round(degree * 60.0 * 1000000.0);
            long degrees = microMinutes / 60000000;
            long rest = microMinutes % 60000000;
            return degrees.ToString(degreeFormat) + (rest / 1000000).ToString("00") + "." + (rest % 1000000).ToString("000000");
        }

        /// <summary>
        /// The fraction (0 to 1) of the interval from the earlier sample to the later one that
        /// lies before the line through lineStart and lineEnd.
        /// </summary>
        public static double getControlLineCrossDistance(DPoint lineStart, DPoint lineEnd, string[] earlier, string[] later)
        {
            bool isSouth = false;
            bool isWest = false;
            DPoint p0 = convNMEAtoLatLong(earlier, ref isSouth, ref isWest);
            DPoint p1 = convNMEAtoLatLong(later, ref isSouth, ref isWest);
            double dx = p1.X - p0.X;
            double dy = p1.Y - p0.Y;
            double ex = lineEnd.X - lineStart.X;
            double ey = lineEnd.Y - lineStart.Y;
            double denominator = dx * ey - dy * ex;
            if (denominator == 0)
            {
                return 0;
            }
            double t = ((lineStart.X - p0.X) * ey - (lineStart.Y - p0.Y) * ex) / denominator;
            return Math.Max(0, Math.Min(1, t));
        }

        /// <summary>
        /// Splits log 1 (isMain) or log 2 into laps at the control line (the track line when it
        /// is set) and each lap into sectors at the sector lines. Fills the lap, output and
        /// sector lists of that log and field 15 of every sample. False when the line is crossed
        /// fewer than two times, which gives no laps.
        /// </summary>
        public static bool analyzeLap(ProjectData prjData, bool isMain, string dataName)
        {
            ArrayList track = isMain ? prjData.gpsTrajectory : prjData.gpsTrajectory2;
            ArrayList lapDataList = isMain ? prjData.lapDataList : prjData.lapDataList2;
            ArrayList lapDataOutputList = isMain ? prjData.lapDataOutputList : prjData.lapDataOutputList2;
            ArrayList sectorDataList = isMain ? prjData.sectorDataList : prjData.sectorDataList2;
            int gpsRate = isMain ? prjData.gpsRate : prjData.gpsRate2;
            lapDataList.Clear();
            lapDataOutputList.Clear();
            sectorDataList.Clear();

            LineInfo line = (prjData.trackLineInfo.gpsPointStartX != 0) ? prjData.trackLineInfo : prjData.controlLineInfo;
            DPoint lineStart = new DPoint(line.gpsPointStartX, line.gpsPointStartY);
            DPoint lineEnd = new DPoint(line.gpsPointEndX, line.gpsPointEndY);

            bool isSouth = false;
            bool isWest = false;
            DPoint[] points = new DPoint[track.Count];
            double[] times = new double[track.Count];
            for (int i = 0; i < track.Count; i++)
            {
                string[] data = (string[])track[i];
                data[15] = "-1";
                points[i] = convNMEAtoLatLong(data, ref isSouth, ref isWest);
                times[i] = getSampleTime(track, i, gpsRate);
            }

            // A crossing is kept as the index of the first sample after the line and the
            // fraction of the interval before it.
            ArrayList crossings = findCrossings(track, points, lineStart, lineEnd, 1, track.Count - 1, double.MinValue, times);
            if (crossings.Count < 2)
            {
                return false;
            }

            int baseIndex = (int)((double[])crossings[0])[0];
            for (int k = 0; k < crossings.Count - 1; k++)
            {
                double[] startCross = (double[])crossings[k];
                double[] endCross = (double[])crossings[k + 1];
                int first = (int)startCross[0];
                int last = (int)endCross[0] - 1;
                double startTime = startCross[2];
                double endTime = endCross[2];

                double maxSpeed = 0;
                double distance = 0;
                for (int i = first; i <= last; i++)
                {
                    string[] data = (string[])track[i];
                    data[15] = k.ToString();
                    double speed = double.Parse(data[7], CultureInfo.InvariantCulture) * 1.852;
                    maxSpeed = Math.Max(maxSpeed, speed);
                    distance += speed / (3600.0 * gpsRate);
                }

                string[] firstData = (string[])track[first];
                string[] lapData = new string[11];
                lapData[0] = "";
                lapData[1] = "";
                lapData[2] = dataName;
                lapData[3] = k.ToString();
                lapData[4] = "20" + firstData[9].Substring(4, 2) + "/" + firstData[9].Substring(2, 2) + "/" + firstData[9].Substring(0, 2);
                lapData[5] = firstData[1].Substring(0, 2) + ":" + firstData[1].Substring(2, 2) + ":" + firstData[1].Substring(4, 2);
                lapData[6] = formatLapTime(endTime - startTime);
                lapData[7] = maxSpeed.ToString("0.0", CultureInfo.InvariantCulture);
                lapData[8] = distance.ToString("0.000", CultureInfo.InvariantCulture);
                lapData[9] = first.ToString();
                lapData[10] = last.ToString();
                lapDataList.Add(lapData);
                lapDataOutputList.Add(new string[] { "True", "False" });

                // Sector j runs from the line (or sector line j) to sector line j + 1 (or the line).
                string[] sectorData = new string[44];
                double sectorStart = startTime;
                int searchFrom = first;
                int sector = 0;
                for (; sector < prjData.sectorLineInfo.Count; sector++)
                {
                    LineInfo sectorLine = (LineInfo)prjData.sectorLineInfo[sector];
                    ArrayList sectorCross = findCrossings(track, points, new DPoint(sectorLine.gpsPointStartX, sectorLine.gpsPointStartY), new DPoint(sectorLine.gpsPointEndX, sectorLine.gpsPointEndY), searchFrom, Math.Min(last + 1, track.Count - 1), sectorStart, times);
                    if (sectorCross.Count == 0)
                    {
                        break;
                    }
                    double[] cross = (double[])sectorCross[0];
                    sectorData[sector] = formatLapTime(cross[2] - sectorStart);
                    sectorData[11 + sector] = (cross[0] - 1 + cross[1] - baseIndex).ToString("0.00", CultureInfo.InvariantCulture);
                    sectorData[33 + sector] = ((int)cross[0] - first).ToString();
                    sectorStart = cross[2];
                    searchFrom = (int)cross[0];
                }
                if (sector == prjData.sectorLineInfo.Count)
                {
                    sectorData[sector] = formatLapTime(endTime - sectorStart);
                    sectorData[11 + sector] = (endCross[0] - 1 + endCross[1] - baseIndex).ToString("0.00", CultureInfo.InvariantCulture);
                }
                sectorDataList.Add(sectorData);
            }
            return true;
        }

        /// <summary>
        /// The crossings of a line by the intervals (i - 1, i) for i from 'from' to 'to', later
        /// than 'after' seconds: each as { i, fraction before the line, time in seconds }.
        /// </summary>
        private static ArrayList findCrossings(ArrayList track, DPoint[] points, DPoint lineStart, DPoint lineEnd, int from, int to, double after, double[] times)
        {
            ArrayList crossings = new ArrayList();
            for (int i = Math.Max(1, from); i <= to; i++)
            {
                if (!GPSDrawData.isLineCrossCheck(lineStart, lineEnd, points[i - 1], points[i]))
                {
                    continue;
                }
                double fraction = getControlLineCrossDistance(lineStart, lineEnd, (string[])track[i - 1], (string[])track[i]);
                double time = times[i - 1] + (times[i] - times[i - 1]) * fraction;
                // A line crossed exactly at a sample counts once.
                if (time <= after || (crossings.Count > 0 && ((double[])crossings[crossings.Count - 1])[2] >= time))
                {
                    continue;
                }
                crossings.Add(new double[] { i, fraction, time });
            }
            return crossings;
        }

        /// <summary>
        /// Seconds from the first sample to sample i, from the date and time fields; the sample
        /// count over the rate when they can't be read.
        /// </summary>
        private static double getSampleTime(ArrayList track, int i, int gpsRate)
        {
            DateTime first;
            DateTime current;
            string[] firstData = (string[])track[0];
            string[] data = (string[])track[i];
            if (DateTime.TryParseExact(firstData[9] + firstData[1], "ddMMyyHHmmss.fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out first) &&
                DateTime.TryParseExact(data[9] + data[1], "ddMMyyHHmmss.fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out current))
            {
                return (current - first).TotalSeconds;
            }
            return (double)i / gpsRate;
        }

        /// <summary>
        /// Seconds as m:ss.fff, for example 83.4564 as "1:23.456".
        /// </summary>
        public static string formatLapTime(double seconds)
        {
            long milliseconds = (long)Math.Round(seconds * 1000.0);
            return (milliseconds / 60000).ToString() + ":" + (milliseconds % 60000 / 1000).ToString("00") + "." + (milliseconds % 1000).ToString("000");
        }
    }
}
