/*
 * Tests that drive the main window and the static analysis helpers on made-up circular-track logs,
 * then read back the lap and sector tables left in ProjectData. Lap rows are string arrays read by
 * index. Index 2 is the log name, 3 the lap number, 6 the lap time, 7 the top speed and 8 the
 * distance, and 9 and 10 the first and last sample index into gpsTrajectory. Each trajectory row
 * also carries its lap number at index 15. The tests also cover a line the log never crosses, a
 * missed sector line, refused input, a course file, and the NMEA coordinate and crossing-share
 * helpers.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using GPSLoggerVideoLink3.Common;
using GPSLoggerVideoLink3.Data;
using GPSLoggerVideoLink3.Properties;
using GPSLoggerVideoLink3.Window;
using Xunit;

namespace GPSLoggerVideoLink3.Tests
{
    public class LapSplitTests
    {
        [Fact]
        public void mainWindow_clickedLines_splitBothLogsIntoLapsAndSectors()
        {
            // The checks below rely on splitWindow having opened both logs and set one control
            // line and one sector line.
            MainWindow window = TrackMaker.splitWindow(TrackMaker.newFolder());
            ProjectData prj = window.prjData;

            // 100 s at about 22 m/s on a 628 m lap crosses the line 4 times: 3 laps.
            Assert.Equal(3, prj.lapDataList.Count);
            // lapDataList2 holds the laps of the second log, split by the same lines.
            Assert.Equal(3, prj.lapDataList2.Count);
            Assert.Single(prj.sectorLineInfo);
            for (int k = 0; k < prj.lapDataList.Count; k++)
            {
                string[] lap = (string[])prj.lapDataList[k];
                int first = int.Parse(lap[9]);
                int last = int.Parse(lap[10]);
                Assert.Equal("log1.txt", lap[2]);
                Assert.Equal(k.ToString(), lap[3]);
                // The samples at a lap's first and last index carry that lap's number at index 15.
                // The sample just before the first one carries the previous lap's number, or -1
                // before lap 0, so the sample at a crossing starts the new lap.
                Assert.Equal(k.ToString(), ((string[])prj.gpsTrajectory[first])[15]);
                Assert.Equal(k.ToString(), ((string[])prj.gpsTrajectory[last])[15]);
                Assert.Equal(k == 0 ? "-1" : (k - 1).ToString(), ((string[])prj.gpsTrajectory[first - 1])[15]);
                // Index 13 of a lap's first sample is filled in.
                Assert.NotNull(((string[])prj.gpsTrajectory[first])[13]);
                // A lap of 2 pi 100 m at 22 - 6 cos 2a m/s lasts 2 pi 100 / sqrt(22^2 - 6^2) = 29.68 s.
                TimeSpan lapTime = TimeSpan.Parse(GPSCommon.getExactTime(lap[6]), CultureInfo.InvariantCulture);
                Assert.InRange(lapTime.TotalSeconds, 29.6, 29.8);
                // 22 + 6 m/s at the fastest, and 2 pi 100 m a lap.
                Assert.Equal("100.8", lap[7]);
                // The distance is in kilometres: 2 pi 100 m is 628.3 m, which reads as about
                // 0.628.
                Assert.InRange(double.Parse(lap[8], CultureInfo.InvariantCulture), 0.62, 0.64);

                // Sector row k belongs to lap k. One sector line splits a lap in two, so indexes 0
                // and 1 hold the two sector times and index 2 stays null.
                string[] sector = (string[])prj.sectorDataList[k];
                TimeSpan sector1 = TimeSpan.Parse(GPSCommon.getExactTime(sector[0]), CultureInfo.InvariantCulture);
                TimeSpan sector2 = TimeSpan.Parse(GPSCommon.getExactTime(sector[1]), CultureInfo.InvariantCulture);
                // The two sector times add up to the lap time, within 2 ms of rounding.
                Assert.InRange((sector1 + sector2 - lapTime).TotalMilliseconds, -2, 2);
                Assert.Null(sector[2]);
                // The sector line half way round is crossed about half the lap's samples in.
                int samplesToSector = int.Parse(sector[33]);
                Assert.InRange(samplesToSector, (last - first) / 2 - 3, (last - first) / 2 + 3);
                // Index 11 is the sector crossing's position in samples, counted from the start of
                // lap 0 and fractional between two samples. For example, with baseIndex 100, first
                // 250 and 74 samples to the sector, it must lie between 223 and 224.
                int baseIndex = int.Parse(((string[])prj.lapDataList[0])[9]);
                Assert.InRange(float.Parse(sector[11], CultureInfo.InvariantCulture), first + samplesToSector - baseIndex - 1, first + samplesToSector - baseIndex);
            }
            // Samples before the first crossing and after the last one have lap number -1.
            Assert.Equal("-1", ((string[])prj.gpsTrajectory[0])[15]);
            Assert.Equal("-1", ((string[])prj.gpsTrajectory[prj.gpsTrajectory.Count - 1])[15]);

            // A control line through a sample is crossed there once, not once on each side.
            bool isSouth = false;
            bool isWest = false;
            // The first sample of lap 1 is turned into degrees, X longitude and Y latitude, so
            // that an east-west line can pass exactly through it.
            DPoint onLine = GPSAnalyze.convNMEAtoLatLong((string[])prj.gpsTrajectory[int.Parse(((string[])prj.lapDataList[1])[9])], ref isSouth, ref isWest);
            // The line runs 0.0002 degrees to each side of that sample, at its latitude.
            prj.controlLineInfo = new LineInfo { gpsPointStartX = onLine.X - 0.0002, gpsPointStartY = onLine.Y, gpsPointEndX = onLine.X + 0.0002, gpsPointEndY = onLine.Y };
            // Re-splitting must still give 3 laps of about 29.7 s. A crossing counted on both
            // sides of the sample would add a lap or cut one short.
            window.splitLaps();
            Assert.Equal(3, prj.lapDataList.Count);
            Assert.All(prj.lapDataList.Cast<string[]>(), lap => Assert.InRange(TimeSpan.Parse(GPSCommon.getExactTime(lap[6]), CultureInfo.InvariantCulture).TotalSeconds, 29.6, 29.8));

            // clearLines empties the lap list, the second log's sector list and the sector lines
            // together.
            window.clearLines();
            Assert.Empty(prj.lapDataList);
            Assert.Empty(prj.sectorDataList2);
            Assert.Empty(prj.sectorLineInfo);
            window.Close();
        }

        [Fact]
        public void mainWindow_lineThatTheLogDoesNotCross_givesNoLapsAndSaysSo()
        {
            MainWindow window = new MainWindow();
            window.Show();
            // The second argument true opens the log as log 1; the overlay tests pass false to
            // open log 2.
            window.openGpsLog(TrackMaker.writeLog(TrackMaker.newFolder(), "log1.txt", 40, 0.2), true);
            // A line inside the circle, never reached.
            window.addLinePoint(TrackMaker.mapPixel(window, TrackMaker.pointAt(1.0, 10)));
            window.addLinePoint(TrackMaker.mapPixel(window, TrackMaker.pointAt(1.0, 40)));

            Assert.Empty(window.prjData.lapDataList);
            // With no crossing, the status names the missing line. openGraph then returns null and
            // replaces that message with the no-control-line one.
            Assert.Contains(Resources.GPS_ErrorMsg_Check_NoLine, window.statusLabel.Text);
            Assert.Null(window.openGraph());
            Assert.Equal(Resources.GPS_ErrorMsg_Check_NoControlLine, window.statusLabel.Text);
            window.Close();
        }

        [Fact]
        public void analyzeLap_sectorLineMissedInALap_leavesTheRestOfThatLapEmpty()
        {
            MainWindow window = TrackMaker.splitWindow(TrackMaker.newFolder(), false);
            ProjectData prj = window.prjData;
            // A second sector line before the first one: after sector line 1 it is not crossed
            // again in the same lap.
            prj.sectorLineInfo.Add(TrackMaker.lineAt(Math.PI / 2));
            // analyzeLap re-splits log 1 with both sector lines and still reports success, even
            // though the second line is missed.
            Assert.True(GPSAnalyze.analyzeLap(prj, true, "log1.txt"));

            string[] sector = (string[])prj.sectorDataList[0];
            // Sector 1 gets a time. Sector 2, index 2 and index 34 stay null, because the second
            // line is not reached after the first within the lap.
            Assert.NotNull(sector[0]);
            Assert.Null(sector[1]);
            Assert.Null(sector[2]);
            Assert.Null(sector[34]);
            Assert.Empty(prj.lapDataList2);
            window.Close();
        }

        [Fact]
        public void mainWindow_harmlessMistakes_giveMessages()
        {
            string folder = TrackMaker.newFolder();
            MainWindow window = new MainWindow();
            window.Show();
            // Lines clicked before any log is open are refused. The status names the missing data,
            // and the control line keeps its start of 0.
            window.addLinePoint(new System.Drawing.Point(10, 10));
            window.addLinePoint(new System.Drawing.Point(50, 50));
            Assert.Equal(Resources.GPS_ErrorMsg_Check_NoData, window.statusLabel.Text);
            Assert.Equal(0, window.prjData.controlLineInfo.gpsPointStartX);

            string text = Path.Combine(folder, "notes.txt");
            // A text file with no GPS rows makes openGpsLog return false, and the status starts
            // with the no-data message.
            File.WriteAllText(text, "nothing, here\n");
            Assert.False(window.openGpsLog(text, true));
            Assert.StartsWith(Resources.GPS_ErrorMsg_GPSLogger_NOData, window.statusLabel.Text);

            window.openGpsLog(TrackMaker.writeLog(folder, "log1.txt", 30, 0), true);
            TrackMaker.clickLine(window, 0);
            // After the first click, every later click becomes a sector line. The last of these
            // clicks goes over MAX_SECTOR_LINE, so it is dropped with the max-sector message and
            // the count stops at the limit.
            for (int i = 0; i < MainWindow.MAX_SECTOR_LINE + 1; i++)
            {
                TrackMaker.clickLine(window, 0.2 + i * 0.5);
            }
            Assert.Equal(MainWindow.MAX_SECTOR_LINE, window.prjData.sectorLineInfo.Count);
            Assert.Equal(Resources.GPS_EditControlLine_Message_MaxSector, window.statusLabel.Text);
            window.Close();
        }

        [Fact]
        public void mainWindow_course_isReadBlockByBlock()
        {
            string path = Path.Combine(TrackMaker.newFolder(), "course.csv");
            // The file has two path blocks. The row of the second block has to appear in
            // courseTrajectory, so reading goes on past the first block.
            File.WriteAllText(path, "<path>\n139.0,35.0\n139.001,35.001\n<path>\n139.002,35.0\n");
            MainWindow window = new MainWindow();
            window.Show();

            Assert.True(window.openCourse(path));
            Assert.Equal(path, window.prjData.courseFilePath);
            Assert.Contains(window.prjData.courseTrajectory.ToArray(), row => ((string[])row)[0] == "139.002");
            window.Close();
        }

        [Fact]
        public void convNMEAtoLatLong_roundTripsThroughConvLatLongtoNMEA_westAndSouthToo()
        {
            bool isSouth = false;
            bool isWest = false;
            // NMEA latitude and longitude fields in ddmm.mmmmmm, with S and W hemispheres.
            string[] sample = { "", "", "", "3339.123456", "S", "07045.654321", "W" };
            DPoint point = GPSAnalyze.convNMEAtoLatLong(sample, ref isSouth, ref isWest);

            Assert.True(isSouth);
            Assert.True(isWest);
            // South and west values come back as 90 minus and 180 minus the degrees. The flags set
            // by ref let convLatLongtoNMEA rebuild the original strings, longitude first.
            Assert.Equal(180 - (70 + 45.654321 / 60), point.X, 9);
            Assert.Equal(90 - (33 + 39.123456 / 60), point.Y, 9);
            Assert.Equal(new[] { "07045.654321", "3339.123456" }, GPSAnalyze.convLatLongtoNMEA(point, isSouth, isWest));
        }

        [Fact]
        public void getControlLineCrossDistance_isTheShareOfTheIntervalBeforeTheLine()
        {
            // The two samples are 4 minutes of longitude apart, and the line stands 1 minute east
            // of the earlier one, so the crossing is a quarter of the way through the interval.
            string[] earlier = { "", "", "", "3500.000000", "N", "13900.000000", "E" };
            string[] later = { "", "", "", "3500.000000", "N", "13904.000000", "E" };
            DPoint lineStart = new DPoint(139 + 1.0 / 60, 34.9);
            DPoint lineEnd = new DPoint(139 + 1.0 / 60, 35.1);

            Assert.Equal(0.25, GPSAnalyze.getControlLineCrossDistance(lineStart, lineEnd, earlier, later), 6);
            // Two identical samples give a share of 0.
            Assert.Equal(0, GPSAnalyze.getControlLineCrossDistance(lineStart, lineEnd, earlier, earlier));
        }
    }
}
