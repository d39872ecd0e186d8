using System;
using System.Collections;
using System.Drawing;
using System.Threading;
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
            // Log 2 is driven slower: its sector line comes more samples into the lap. It has one
            // lap, log 1 three.
            window.openGpsLog(TrackMaker.writeLog(folder, "log2.txt", 45, -0.5, 0.8), false);
            TrackMaker.clickLine(window, 0);
            TrackMaker.clickLine(window, Math.PI);
            // A start sector past the graph's list falls back to its first entry.
            window.prjData.startSector = 2;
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

            // Playing on into log 1's second lap, log 2 has no lap left to line up.
            graph.noticePosition2graph(graph.selgpsTrajectory2.Count - 6);
            play(graph, "radioButton2", 800);
            play(graph, "radioButton2", 800);
            play(graph, "radioButton2", 200);
            Assert.Equal(1, graph.currentLap);
            Assert.Empty(graph.selgpsTrajectory2);
            graph.Close();
            window.Close();
        }

        /// <summary>
        /// Plays at the given speed button for the given time, then runs the timer's tick as the
        /// dispatcher does and pauses; the sample the views show then.
        /// </summary>
        private static int play(GPSGraphWindow graph, string speedButton, int milliseconds)
        {
            Reach.field<RadioButton>(graph, speedButton).Checked = true;
            Reach.call(graph, "button2_Click", null, EventArgs.Empty);
            Thread.Sleep(milliseconds);
            Reach.call(graph, "TickTimer", null, EventArgs.Empty);
            Reach.call(graph, "button2_Click", null, EventArgs.Empty);
            return Reach.field<GPSGraphTrackCtrl>(graph, "gpsGraphTrackCtrl1").markPoint;
        }

        [Fact]
        public void playback_ticksAtTheChosenSpeedResumesWhereItPausedAndPlaysTheLapToItsEnd()
        {
            MainWindow window = TrackMaker.splitWindow(TrackMaker.newFolder(), false);
            GPSGraphWindow graph = window.openGraph();

            // 5 samples a second at x1, 10 at x2; a pause keeps the position shown.
            int atOne = play(graph, "radioButton2", 1000);
            Assert.InRange(atOne, 5, 7);
            Assert.Equal(atOne, graph.PlayPoint);
            int atTwo = play(graph, "radioButton3", 1000);
            Assert.InRange(atTwo, atOne + 10, atOne + 12);

            // Six samples before the lap's end, the next lap comes once the position shown is
            // past the end: after 1.4 s at x1.
            graph.noticePosition2graph(graph.selgpsTrajectory.Count - 6);
            play(graph, "radioButton2", 800);
            Assert.Equal(0, graph.currentLap);
            play(graph, "radioButton2", 800);
            Assert.Equal(1, graph.currentLap);
            // The shown distance is counted from the new lap's first sample.
            Assert.Equal(int.Parse(((string[])window.prjData.lapDataList[1])[9]), Reach.field<int>(graph, "startGpsData"));
            graph.Close();
            window.Close();
        }

        /// <summary>
        /// How many pixels of a view, drawn as on screen, have the colour.
        /// </summary>
        private static int countPixels(Control view, Color color)
        {
            int count = 0;
            using (Bitmap image = new Bitmap(view.Width, view.Height))
            {
                view.DrawToBitmap(image, new Rectangle(0, 0, image.Width, image.Height));
                for (int x = 0; x < image.Width; x++)
                {
                    for (int y = 0; y < image.Height; y++)
                    {
                        count += (image.GetPixel(x, y).ToArgb() == color.ToArgb()) ? 1 : 0;
                    }
                }
            }
            return count;
        }

        [Fact]
        public void gSensorAndTrack_drawOnlyTheLapThereIs()
        {
            MainWindow window = TrackMaker.splitWindow(TrackMaker.newFolder(), false);
            GPSGraphWindow graph = window.openGraph();
            GPSGraphGSensorCtrl sensor = Reach.field<GPSGraphGSensorCtrl>(graph, "gpsGraphGSensorCtrl1");
            GPSGraphTrackCtrl track = Reach.field<GPSGraphTrackCtrl>(graph, "gpsGraphTrackCtrl1");

            sensor.darwLine(30, 30, true);
            track.drawGpsMapData(30, 30);

            // Lap 1 is red, the missing lap 2 would be green.
            Assert.NotEqual(0, countPixels(sensor, Color.Red));
            Assert.Equal(0, countPixels(sensor, Color.Green));
            Assert.NotEqual(0, countPixels(track, Color.Red));
            Assert.Equal(0, countPixels(track, Color.Green));
            graph.Close();
            window.Close();
        }
    }
}
