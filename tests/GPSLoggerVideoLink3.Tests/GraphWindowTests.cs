using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using GPSLoggerVideoLink3.Controls;
using GPSLoggerVideoLink3.Window;
using Xunit;

namespace GPSLoggerVideoLink3.Tests
{
    public class GraphWindowTests
    {
        [Fact]
        public void graphWindow_opensOnTheFirstOutputLapsOfBothLogs()
        {
            MainWindow window = TrackMaker.splitWindow(TrackMaker.newFolder());
            GPSGraphWindow graph = window.openGraph();

            string[] lap = (string[])window.prjData.lapDataList[0];
            Assert.Equal(int.Parse(lap[10]) - int.Parse(lap[9]) + 1, graph.selgpsTrajectory.Count);
            Assert.NotEmpty(graph.selgpsTrajectory2);
            GPSGraphTrackCtrl track = Reach.field<GPSGraphTrackCtrl>(graph, "gpsGraphTrackCtrl1");
            GPSGraphGSensorCtrl sensor = Reach.field<GPSGraphGSensorCtrl>(graph, "gpsGraphGSensorCtrl1");
            Assert.Same(graph.selgpsTrajectory2, track.selgpsTrajectory2);
            Assert.Same(window.prjData, sensor.prjData);
            Assert.True(track.drawMaxX > track.drawMinX);
            graph.Close();
            window.Close();
        }

        [Fact]
        public void speedChartClick_movesAllThreeViewsAndTheLabels()
        {
            MainWindow window = TrackMaker.splitWindow(TrackMaker.newFolder());
            GPSGraphWindow graph = window.openGraph();
            GPSGraphSpeedChartCtrl2 chart = Reach.field<GPSGraphSpeedChartCtrl2>(graph, "gpsGraphSpeedChartCtrl21");
            PictureBox picture = Reach.field<PictureBox>(chart, "pictureBox1");

            Reach.call(chart, "pictureBox1_MouseClick", picture, new MouseEventArgs(MouseButtons.Left, 1, picture.Width / 2, picture.Height / 2, 0));

            int point = chart.wPlayPoint;
            Assert.InRange(point, graph.selgpsTrajectory.Count / 2 - 10, graph.selgpsTrajectory.Count / 2 + 10);
            Assert.Equal(point, Reach.field<GPSGraphTrackCtrl>(graph, "gpsGraphTrackCtrl1").markPoint);
            Assert.Equal(point, Reach.field<GPSGraphGSensorCtrl>(graph, "gpsGraphGSensorCtrl1").markPoint);
            Assert.Equal(point, Reach.field<GPSGraphGSensorCtrl>(graph, "gpsGraphGSensorCtrl1").markPoint2);
            Assert.EndsWith("km/h", Reach.field<Label>(graph, "label1").Text);
            Assert.EndsWith("km/h", Reach.field<Label>(graph, "label2").Text);
            Assert.Equal("LAP:1", Reach.field<Label>(graph, "label5").Text);

            graph.noticePosition2graph(40, true);
            Assert.True(Reach.field<GPSGraphGSensorCtrl>(graph, "gpsGraphGSensorCtrl1").isDrawTrajectory);
            graph.Close();
            window.Close();
        }

        [Fact]
        public void startSector_shiftsLapTwoToCrossThatSectorWithLapOne()
        {
            string folder = TrackMaker.newFolder();
            MainWindow window = new MainWindow();
            window.Show();
            window.openGpsLog(TrackMaker.writeLog(folder, "log1.txt", 100, -0.3), true);
            // Log 2 is driven slower: its sector line comes more samples into the lap.
            window.openGpsLog(TrackMaker.writeLog(folder, "log2.txt", 110, -0.5, 0.8), false);
            TrackMaker.clickLine(window, 0);
            TrackMaker.clickLine(window, Math.PI);
            GPSGraphWindow graph = window.openGraph();
            ComboBox sectors = Reach.field<ComboBox>(graph, "comboBox1");

            sectors.SelectedIndex = 1;

            int sector1 = int.Parse(((string[])window.prjData.sectorDataList[0])[33]);
            int sector2 = int.Parse(((string[])window.prjData.sectorDataList2[0])[33]);
            Assert.True(sector2 > sector1 + 10);
            Assert.Equal(sector1, graph.PlayPoint);
            GPSGraphTrackCtrl track = Reach.field<GPSGraphTrackCtrl>(graph, "gpsGraphTrackCtrl1");
            Assert.Equal(sector1, track.markPoint);
            Assert.Equal(sector2, track.markPoint2);
            graph.Close();
            window.Close();
        }

        /// <summary>
        /// Plays for a second at the given speed button, letting the dispatcher run as the
        /// program's start does; the sample the views show then.
        /// </summary>
        private static int playOneSecond(GPSGraphWindow graph, string speedButton)
        {
            Reach.field<RadioButton>(graph, speedButton).Checked = true;
            Reach.call(graph, "button2_Click", null, EventArgs.Empty);
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < 1000)
            {
                Program.pumpDispatcher();
                Application.DoEvents();
            }
            Reach.call(graph, "button2_Click", null, EventArgs.Empty);
            return Reach.field<GPSGraphTrackCtrl>(graph, "gpsGraphTrackCtrl1").markPoint;
        }

        [Fact]
        public void playback_ticksAtTheChosenSpeedAndGoesOnWithTheNextLap()
        {
            MainWindow window = TrackMaker.splitWindow(TrackMaker.newFolder(), false);
            GPSGraphWindow graph = window.openGraph();

            int atOne = playOneSecond(graph, "radioButton2");
            graph.noticePosition2graph(0);
            int atTwo = playOneSecond(graph, "radioButton3");
            // 5 samples a second at x1, 10 at x2.
            Assert.InRange(atOne, 3, 7);
            Assert.InRange(atTwo, 8, 12);

            graph.PlayPoint = graph.selgpsTrajectory.Count;
            Reach.call(graph, "TickTimer", null, EventArgs.Empty);
            Assert.Equal(1, graph.currentLap);
            Reach.call(graph, "button2_Click", null, EventArgs.Empty);
            graph.Close();
            window.Close();
        }

        private static string[] sample(double knots, double heading)
        {
            string[] data = new string[17];
            data[7] = knots.ToString(System.Globalization.CultureInfo.InvariantCulture);
            data[8] = heading.ToString(System.Globalization.CultureInfo.InvariantCulture);
            return data;
        }

        [Fact]
        public void getGForce_firstSampleIsZeroHeadingTurnsTheShortWayAcross360()
        {
            ArrayList lap = new ArrayList { sample(20, 350), sample(30, 10), sample(30, 350) };

            Assert.Equal(PointF.Empty, GPSGraphGSensorCtrl.getGForce(lap, 0, 5));
            PointF right = GPSGraphGSensorCtrl.getGForce(lap, 1, 5);
            // 10 knots more in 0.2 s: 5.144 m/s / 0.2 s / 9.807 = 2.62 G.
            Assert.Equal(2.62, right.Y, 2);
            // 20 degrees to the right in 0.2 s at 15.43 m/s: 15.43 * 0.349 * 5 / 9.807 = 2.75 G.
            Assert.Equal(2.75, right.X, 2);
            Assert.True(GPSGraphGSensorCtrl.getGForce(lap, 2, 5).X < 0);
        }

        [Fact]
        public void gSensorAndTrack_drawWithoutASecondLap()
        {
            MainWindow window = TrackMaker.splitWindow(TrackMaker.newFolder(), false);
            GPSGraphWindow graph = window.openGraph();
            GPSGraphGSensorCtrl sensor = Reach.field<GPSGraphGSensorCtrl>(graph, "gpsGraphGSensorCtrl1");
            GPSGraphTrackCtrl track = Reach.field<GPSGraphTrackCtrl>(graph, "gpsGraphTrackCtrl1");
            Assert.Empty(graph.selgpsTrajectory2);

            sensor.darwLine(30, 30, true);
            track.drawGpsMapData(30, 30);
            using (Bitmap image = new Bitmap(Math.Max(1, track.Width), Math.Max(1, track.Height)))
            {
                track.DrawToBitmap(image, new Rectangle(0, 0, image.Width, image.Height));
                sensor.DrawToBitmap(image, new Rectangle(0, 0, Math.Min(image.Width, sensor.Width), Math.Min(image.Height, sensor.Height)));
            }
            graph.Close();
            window.Close();
        }
    }
}
