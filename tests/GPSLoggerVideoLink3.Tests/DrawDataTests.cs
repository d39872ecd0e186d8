/*
 * Checks the drawing and track-analysis helpers against synthetic logs built from TrackMaker's
 * NMEA rows. The checks cover pixel mapping of a round track in both hemispheres and back to
 * degrees, the course image rewritten on disk, segment crossing, per-lap grouping and spline
 * resampling. Every test passes ArrayLists of fixed 17-slot string arrays straight into the static
 * helpers and reads the results from column positions in those arrays. The course-image test
 * changes the process-wide current directory and puts it back in a finally block; the assembly's
 * serial setting keeps that from touching other tests.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using GPSLoggerVideoLink3.Common;
using GPSLoggerVideoLink3.Data;
using Xunit;

namespace GPSLoggerVideoLink3.Tests
{
    public class DrawDataTests
    {
        private static ArrayList samples(int seconds)
        {
            ArrayList rows = new ArrayList();
            foreach (string row in TrackMaker.nmeaRows(seconds, 0))
            {
                // Each row gets exactly 17 slots so that later indices such as 13, 14 and 15 exist
                // even when a sentence has fewer fields; those slots start as null, and CopyTo
                // throws ArgumentException if a sentence ever splits into more than 17 fields.
                string[] data = new string[17];
                row.Split(',').CopyTo(data, 0);
                rows.Add(data);
            }
            return rows;
        }

        [Theory]
        [InlineData("N")]
        [InlineData("S")]
        public void mapPixels_fitTheTrackAndClicksComeBackAsDegrees(string hemisphere)
        {
            ArrayList rows = samples(30);
            foreach (string[] row in rows)
            {
                // Column 4 of every row is overwritten with the hemisphere letter, so the same
                // numbers are drawn once as a northern and once as a southern track.
                row[4] = hemisphere;
            }
            using (Bitmap image = new Bitmap(400, 300))
            using (Graphics g = Graphics.FromImage(image))
            {
                bool isWest = false;
                bool isSouth = false;
                // The two flags come back by ref, and the returned base data is reused for drawing
                // and for both conversions below, so pixels and degrees are worked out from the
                // same base data.
                DrawGPSBaseData baseData = GPSDrawData.getDrawBaseData(g, rows, GPSDrawData.drawBaseData_Initialize(), 5, 3, true, ref isWest, ref isSouth);
                ArrayList drawn = GPSDrawData.DrawGps(rows, g, Pens.Red, baseData);

                Assert.Equal(rows.Count, drawn.Count);
                // The test reads each drawn row's pixel x from column 13 and pixel y from column
                // 14, one drawn row per sample.
                int[] xs = drawn.Cast<string[]>().Select(d => int.Parse(d[13])).ToArray();
                int[] ys = drawn.Cast<string[]>().Select(d => int.Parse(d[14])).ToArray();
                // The round track fills the height, less the margin, is as wide as high, and is
                // centred.
                Assert.InRange(ys.Max() - ys.Min(), 280, 291);
                Assert.InRange(xs.Max() - xs.Min(), 280, 291);
                // On a 400 pixel wide image, xs.Max() + xs.Min() between 396 and 404 puts the
                // track's midpoint at 200 give or take 2, the horizontal centre.
                Assert.InRange(xs.Max() + xs.Min(), 396, 404);
                // The east side of the track (the first sample) is on the right.
                Assert.InRange(xs[0], xs.Max() - 1, xs.Max());

                // The first sample's pixel goes back through the same base data with the 400 by
                // 300 size and factor 1.0, and is compared with the degrees parsed from the same
                // row to four decimal places.
                DPoint point = GPSDrawData.GetLongitudePosition(baseData, new Point(400, 300), new Point(xs[0], ys[0]), 1.0);
                bool s = false;
                bool w = false;
                DPoint sample = GPSAnalyze.convNMEAtoLatLong((string[])rows[0], ref s, ref w);
                // One pixel is about 0.7 m, some 8e-6 degrees.
                Assert.Equal(sample.X, point.X, 4);
                Assert.Equal(sample.Y, point.Y, 4);

                if (hemisphere == "N")
                {
                    // The same sample in degrees lands on the same pixel.
                    string[] degrees = new string[7];
                    // Latitude goes in slot 3 and longitude in slot 5, written with "R" so the
                    // text round-trips every digit; the ±1 pixel window allows for rounding to
                    // whole pixels.
                    degrees[3] = sample.Y.ToString("R");
                    degrees[5] = sample.X.ToString("R");
                    Point pixel = GPSDrawData.GetBitMapPosition(baseData, new Point(400, 300), degrees, false);
                    Assert.InRange(pixel.X, xs[0] - 1, xs[0] + 1);
                    Assert.InRange(pixel.Y, ys[0] - 1, ys[0] + 1);
                }
            }
        }

        [Fact]
        public void courseImage_isWrittenBackToItsFile()
        {
            string folder = TrackMaker.newFolder();
            // A 1200 by 1100 all-red JPEG: red has a green channel near 0 and white near 255,
            // which is what the pixel checks tell apart.
            using (Bitmap red = new Bitmap(1200, 1100))
            {
                using (Graphics g = Graphics.FromImage(red))
                {
                    g.Clear(Color.Red);
                }
                red.Save(Path.Combine(folder, "SampImag.jpg"), ImageFormat.Jpeg);
            }
            string current = Environment.CurrentDirectory;
            try
            {
                // The test relies on the image being found relative to the current directory,
                // which is shared by the whole process, so it is restored in finally even if the
                // call throws.
                Environment.CurrentDirectory = folder;
                new PrintOut_Course().FromImageImage();
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }

            // The first 1000 by 1000 pixels are cleared to white.
            using (Bitmap written = new Bitmap(Path.Combine(folder, "SampImag.jpg")))
            {
                Assert.Equal(new Size(1200, 1100), written.Size);
                // JPEG is lossy, so the green thresholds 200 and 50 allow for compression noise:
                // (500,500) lies inside the cleared 1000 by 1000 square, (1100,500) outside it.
                Assert.True(written.GetPixel(500, 500).G > 200);
                Assert.True(written.GetPixel(1100, 500).G < 50);
            }
        }

        [Fact]
        public void isLineCrossCheck_crossingTouchingAndParallelSegments()
        {
            DPoint a = new DPoint(0, 0);
            DPoint b = new DPoint(2, 0);
            // Segment a-b runs along the x axis from 0 to 2: a vertical crossing at x=1 counts,
            // one that only touches it at (1,0) also counts, one at x=3 lies past its end, and the
            // parallel one at y=1 never meets it.
            Assert.True(GPSDrawData.isLineCrossCheck(a, b, new DPoint(1, -1), new DPoint(1, 1)));
            Assert.True(GPSDrawData.isLineCrossCheck(a, b, new DPoint(1, 0), new DPoint(1, 1)));
            Assert.False(GPSDrawData.isLineCrossCheck(a, b, new DPoint(3, -1), new DPoint(3, 1)));
            Assert.False(GPSDrawData.isLineCrossCheck(a, b, new DPoint(0, 1), new DPoint(2, 1)));
        }

        [Fact]
        public void analyzeLapList_groupsTheSamplesOfEachLap()
        {
            ArrayList rows = samples(2);
            // Column 15 becomes -1 for samples 0 and 1, 0 for samples 2 to 5 and 1 from sample 6
            // on, alongside two lap entries whose columns 9 and 10 hold 2..5 and 6..9.
            for (int i = 0; i < rows.Count; i++)
            {
                ((string[])rows[i])[15] = (i < 2) ? "-1" : (i < 6) ? "0" : "1";
            }
            ArrayList laps = new ArrayList { new[] { "", "", "", "", "", "", "", "", "", "2", "5" }, new[] { "", "", "", "", "", "", "", "", "", "6", "9" } };

            ArrayList result = GPSDrawData.AnalyzeLapList(rows, laps);

            // Two laps give three results; result[1] is checked as the first lap, whose first
            // three values are 0, 4 and 2 and whose fourth lies between three and five times
            // sample 2's speed, column 7 taken as knots and times 1.852 for km/h.
            Assert.Equal(3, result.Count);
            double[] lap0 = (double[])result[1];
            Assert.Equal(new double[] { 0, 4, 2 }, lap0.Take(3).ToArray());
            double speed = double.Parse(((string[])rows[2])[7], CultureInfo.InvariantCulture) * 1.852;
            Assert.InRange(lap0[3], speed * 3, speed * 5);
            Assert.Empty(GPSDrawData.AnalyzeLapList(rows, new ArrayList()));
        }

        [Fact]
        public void splineData_addsSamplesBetweenTheLoggedOnesAlongTheTrack()
        {
            ArrayList rows = samples(4);

            // The result is twice as long, so logged sample i should sit at index 2i; result[4] is
            // compared with logged row 2.
            ArrayList result = new GPSSplineData().splineData(rows, 5);

            Assert.Equal(rows.Count * 2, result.Count);
            bool s = false;
            bool w = false;
            for (int i = 0; i < result.Count - 2; i++)
            {
                DPoint point = GPSAnalyze.convNMEAtoLatLong((string[])result[i], ref s, ref w);
                DPoint centre = new DPoint(TrackMaker.CENTRE_LON, TrackMaker.CENTRE_LAT);
                // Metres from the centre use 111320 m per degree, with longitude scaled by cos
                // 35°; every point but the last two must lie 99 to 101 m out, on the round track.
                double metres = Math.Sqrt(Math.Pow((point.X - centre.X) * 111320 * Math.Cos(35 * Math.PI / 180), 2) + Math.Pow((point.Y - centre.Y) * 111320, 2));
                Assert.InRange(metres, 99, 101);
            }
            DPoint even = GPSAnalyze.convNMEAtoLatLong((string[])result[4], ref s, ref w);
            DPoint logged = GPSAnalyze.convNMEAtoLatLong((string[])rows[2], ref s, ref w);
            Assert.Equal(logged.X, even.X, 6);
            Assert.Equal(logged.Y, even.Y, 6);
        }
    }
}
