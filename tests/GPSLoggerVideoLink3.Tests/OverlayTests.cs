/*
 * Tests for the overlay output of a split project with two 1280 x 720 videos at 30 fps.
 * writeOverlay, or the background worker that createOverlay starts, writes AviSynth scripts (.avs)
 * and binary-serialized GPSTemporaryImageFile data (.tmp) into GPSPath.temporaryDirPath. The tests
 * read these back by name and compare trims, frame numbers and overlay positions with values
 * worked out from the lap and sector tables. Files named main hold video 1 and files named sub
 * hold video 2, each with its own _sub1 and _sub2 clip scripts. The last test calls
 * GPSTemporaryImageFile.Save directly to check how corners are found.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using GPSLoggerVideoLink3.Common;
using GPSLoggerVideoLink3.Data;
using GPSLoggerVideoLink3.Properties;
using GPSLoggerVideoLink3.Window;
using Xunit;

namespace GPSLoggerVideoLink3.Tests
{
    public class OverlayTests
    {
        /// <summary>
        /// Fixed test video: 1280 x 720, 30 fps, 300 s.
        /// </summary>
        private static void setVideo(VideoInfo video, string path)
        {
            video.videoFilePath = path;
            video.videoImageSourceWidth = 1280;
            video.videoImageSourceHeight = 720;
            video.videoEncodedFrameRate = 30;
            video.videoDuration = 300;
        }

        private static MainWindow projectWithVideos()
        {
            MainWindow window = TrackMaker.splitWindow(TrackMaker.newFolder());
            setVideo(window.prjData.videoInfo1, "video1.mp4");
            setVideo(window.prjData.videoInfo2, "video2.mp4");
            return window;
        }

        private static string read(string name)
        {
            return File.ReadAllText(GPSPath.temporaryDirPath + name);
        }

        private static GPSTemporaryImageFile readTemporary(string name)
        {
            using (FileStream stream = File.OpenRead(GPSPath.temporaryDirPath + name))
            {
                // The .tmp files are BinaryFormatter streams, so they are read back with one.
                return (GPSTemporaryImageFile)new BinaryFormatter().Deserialize(stream);
            }
        }

        private static string[] write(MainWindow window)
        {
            // The worker is never started. WorkerReportsProgress is set because
            // BackgroundWorker.ReportProgress throws without it.
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            return window.writeOverlay(worker);
        }

        [Fact]
        public void create_writesTheScriptsAndTheOverlayDataOfBothVideos()
        {
            MainWindow window = projectWithVideos();
            // Setting 1 places the sector-time part on both sides, so the scripts get Best Lap
            // Sector lines.
            window.prjData.posSectorTimeSetting = 1;
            window.prjData.posSectorTimeSetting2 = 1;
            // Log 2 speeds up lap by lap: its best lap is its last, lap 3.
            window.openGpsLog(TrackMaker.writeLog(TrackMaker.newFolder(), "log2.txt", 100, -0.5, 1, 0.2), false);

            BackgroundWorker worker = window.createOverlay();
            // The loop pumps the message loop until the worker has finished and the status shows
            // the start-create message, because the worker's completion handler runs through the
            // message loop.
            while (worker.IsBusy || !window.statusLabel.Text.StartsWith(Resources.GPS_MainWnd_Message_StartCreateMovie))
            {
                Application.DoEvents();
            }
            Assert.Contains("linkinfo_main.avs", window.statusLabel.Text);
            Assert.Contains("linkinfo_sub.avs", window.statusLabel.Text);

            ProjectData prj = window.prjData;
            int first = int.Parse(((string[])prj.lapDataList[0])[9]);
            int last = int.Parse(((string[])prj.lapDataList[2])[10]);
            // Three laps of samples at 6 frames a sample, and 5 seconds more.
            int endFrame = (last - first + 1) * 6 + 150;
            // At 30 fps and 5 Hz there are 6 frames a sample, and 150 frames is 5 s. For samples
            // 150 to 600 that gives 451 x 6 + 150 = 2856.
            Assert.Contains("Trim(0," + endFrame + ")", read("linkinfo_main_sub1.avs"));
            Assert.Contains("video1.mp4", read("linkinfo_main_sub1.avs"));
            Assert.Contains("video2.mp4", read("linkinfo_sub_sub1.avs"));
            string script = read("linkinfo_main.avs");
            Assert.Contains("Superimpose(", script);

            // The main data starts at lap 0's first sample, covers laps 0 to 2, has a graph image
            // and four number parts, and carries the whole trajectory.
            GPSTemporaryImageFile overlay = readTemporary("linkinfo_main.tmp");
            Assert.Equal(first, overlay.startGPSDataPosition);
            Assert.Equal(0, overlay.startLAP);
            Assert.Equal(2, overlay.endLAP);
            Assert.NotNull(overlay.graphImage);
            Assert.Equal(4, overlay.numberPartsList.Count);
            Assert.Equal(prj.gpsTrajectory.Count, overlay.GpsDataList.Count);
            // Each lap slows at its half and at its end; the last end is outside the output.
            Assert.Equal(5, overlay.cornerSpeedResultList.Count);
            // A corner row holds the top speed, the corner speed and then the frame of the slowest
            // sample. 101 and 58 are 28 and 16 m/s (22 plus or minus 6) in km/h, rounded.
            string[] corner = (string[])overlay.cornerSpeedResultList[0];
            Assert.Equal(new[] { "101", "58" }, corner.Take(2).ToArray());
            // This finds the slowest of the first 100 samples by the speed at index 7. Its offset
            // from the first sample, times 6, must be the corner's frame.
            int slowest = first;
            for (int i = first; i < first + 100; i++)
            {
                if (double.Parse(((string[])prj.gpsTrajectory[i])[7], CultureInfo.InvariantCulture) < double.Parse(((string[])prj.gpsTrajectory[slowest])[7], CultureInfo.InvariantCulture))
                {
                    slowest = i;
                }
            }
            Assert.Equal(((slowest - first) * 6).ToString(), corner[2]);
            Assert.Contains("Subtitle(last, \"Top Speed:          km/h\", ", script);
            // The top-speed subtitle runs 90 frames from the corner's frame, which is 3 s at 30
            // fps.
            Assert.Contains(", " + corner[2] + ", " + (int.Parse(corner[2]) + 90) + ", ", script);
            // There is one Top Speed line for each of the five corner rows.
            Assert.Equal(5, script.Split('\n').Count(line => line.Contains("Top Speed")));

            // The sector line of lap 1, in frames from the output start.
            string sectorStart = ((int)(float.Parse(((string[])prj.sectorDataList[0])[11], CultureInfo.InvariantCulture) / 5 * 30)).ToString();
            Assert.Contains(", " + sectorStart + ", ", script.Split('\n').First(line => line.Contains("Best Lap Sector")));
            Assert.True(File.Exists(GPSPath.temporaryDirPath + "linkinfo_sub.tmp"));
            Assert.Equal(3, prj.lapDataList2.Count);
            // Log 2's best lap is lap 3, at index 2. The sub script shows its sector-1 time from
            // after the colon, padded left to 9 characters.
            string bestSector = ((string[])prj.sectorDataList2[2])[0];
            string subLine = read("linkinfo_sub.avs").Split('\n').First(line => line.Contains("Best Lap Sector"));
            Assert.Contains("Best Lap Sector   3  " + bestSector.Substring(bestSector.IndexOf(':') + 1).PadLeft(9), subLine);
            window.Close();
        }

        [Fact]
        public void create_startSectorAndUntickedPartsChangeTheScript()
        {
            MainWindow window = projectWithVideos();
            ProjectData prj = window.prjData;
            // Starting at sector 1 moves the output start from the control line to the first
            // sector line.
            prj.startSector = 1;
            prj.posCornerSpeedSetting = 1;
            // The corner-speed part is placed but hidden, so no Top Speed subtitle is written.
            prj.posCornerSpeedDispFlg = false;
            // Log 2's first lap is its formation lap; log 1 has none.
            window.openLapList().startLapBoxSub.Checked = true;

            write(window);

            int toSector = int.Parse(((string[])prj.sectorDataList[0])[33]);
            // The last Trim starts at the sector crossing, toSector samples in at 6 frames a
            // sample.
            Assert.StartsWith("Trim(" + toSector * 6 + ",", read("linkinfo_main_sub1.avs").Split('\n').Last(line => line.StartsWith("Trim")));
            Assert.DoesNotContain("Top Speed", read("linkinfo_main.avs"));
            Assert.Equal(toSector, readTemporary("linkinfo_main.tmp").offsetSectorPointer);
            Assert.Equal(1, readTemporary("linkinfo_main.tmp").existsFormationLAP);
            Assert.Equal(0, readTemporary("linkinfo_sub.tmp").existsFormationLAP);
            window.Close();
        }

        [Fact]
        public void create_subVideoIsOverlaidAndMirroredInItsOwnScript()
        {
            MainWindow window = projectWithVideos();
            setVideo(window.prjData.videoInfo1_sub, "sub1.mp4");
            // Mirroring is set for side 1 only, so only the clip script that holds sub1.mp4 gets
            // FlipHorizontal.
            window.prjData.rectSubCameraImageMirrorDispFlg = true;
            // The overlay starts 3 s before each video's position, or at its start.
            window.prjData.superimposeTiming = 3;
            window.prjData.videoInfo1.videoCurrentPosition = 1;
            // With timing 3, both the video at 1 s and its sub at 2 s would start below 0, so they
            // start at 0. That is why the sub script has Trim(0,.
            window.prjData.videoInfo1_sub.videoCurrentPosition = 2;
            // Video 2 alone makes its sub video the main picture.
            setVideo(window.prjData.videoInfo2_sub, "sub2.mp4");
            window.prjData.rectSubCameraImageChangeMainFlg2 = true;

            write(window);

            string script = read("linkinfo_main.avs");
            // When a sub video is set, the main script loads the script of the sub clip.
            Assert.Contains("DirectShowSource( \"" + GPSPath.temporaryDirPath + "\\linkinfo_main_sub2.avs\"", script);
            // 1280 x 720 / 3.5, rounded down to even numbers.
            Assert.Contains("BilinearResize( 364, 204)", script);
            // The small picture sits 59 px in from the right edge and 41 px down.
            Assert.Contains("Overlay( c1, last, c1.width - last.width - 59, 41 )", script);
            string subScript = read("linkinfo_main_sub2.avs");
            Assert.Contains("sub1.mp4", subScript);
            Assert.Contains("FlipHorizontal()", subScript);
            Assert.DoesNotContain("FlipHorizontal()", read("linkinfo_main_sub1.avs"));
            Assert.Contains("Trim(0,", subScript);
            // Because side 2 swaps main and sub, sub2.mp4 sits in the first clip script and
            // video2.mp4 in the second.
            Assert.Contains("sub2.mp4", read("linkinfo_sub_sub1.avs"));
            Assert.Contains("video2.mp4", read("linkinfo_sub_sub2.avs"));
            window.Close();
        }

        [Fact]
        public void create_titleImageTakesTheSizeOfItsOwnSide()
        {
            MainWindow window = projectWithVideos();
            string title = Path.Combine(TrackMaker.newFolder(), "title.png");
            // One 50 x 30 image is used for both sides and must come out at each side's own
            // rectangle size, 200 x 120 and 80 x 40.
            using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(50, 30))
            {
                image.Save(title);
            }
            window.prjData.imagePath = title;
            window.prjData.imagePath2 = title;
            window.prjData.rectImage = new System.Drawing.RectangleF(100, 100, 200, 120);
            window.prjData.rectImage2 = new System.Drawing.RectangleF(100, 100, 80, 40);

            write(window);

            Assert.Equal(new System.Drawing.Size(200, 120), readTemporary("linkinfo_main.tmp").titleImage.Size);
            Assert.Equal(new System.Drawing.Size(80, 40), readTemporary("linkinfo_sub.tmp").titleImage.Size);
            window.Close();
        }

        /// <summary>
        /// One lap of samples on the made-up track with the given speeds in km/h.
        /// </summary>
        private static GPSTemporaryImageFile overlayOf(params double[] speeds)
        {
            ArrayList samples = new ArrayList();
            // At five rows a second, speeds.Length / 5 + 1 seconds give enough rows. For 13 speeds
            // that is 3 s, or 15 rows, of which 13 are kept.
            foreach (string row in TrackMaker.nmeaRows(speeds.Length / 5 + 1, 0).Take(speeds.Length))
            {
                string[] data = new string[17];
                row.Split(',').CopyTo(data, 0);
                // Speeds go into index 7 in knots, km/h divided by 1.852, and every sample belongs
                // to lap 0.
                data[7] = (speeds[samples.Count] / 1.852).ToString(CultureInfo.InvariantCulture);
                data[15] = "0";
                samples.Add(data);
            }
            GPSTemporaryImageFile overlay = new GPSTemporaryImageFile();
            overlay.GpsDataList = samples;
            // The lap row gives samples 0 to n - 1 at indexes 9 and 10, which Save reads.
            overlay.lapDataList = new ArrayList { new[] { "", "", "", "0", "", "", "0:01.000", "0", "0", "0", (speeds.Length - 1).ToString() } };
            overlay.fps = 30;
            overlay.gpsRate = 5;
            // A corner needs a drop of at least 20 km/h.
            overlay.cornerSpeedThreshold = 20;
            return overlay;
        }

        [Fact]
        public void save_cornerNeedsADropOfTheThresholdFollowedByARise()
        {
            GPSTemporaryImageFile overlay = overlayOf(100, 90, 80, 80, 85, 90, 75, 95, 120, 101, 100, 99.6, 99);
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;

            overlay.Save(Path.Combine(TrackMaker.newFolder(), "overlay.tmp"), worker);

            // 100 to 80 is a corner, found at the rise; 90 to 75 is not; 120 to 99 has no rise after it.
            Assert.Single(overlay.cornerSpeedResultList);
            // The low of 80 is first reached at sample 2, and 2 samples at 6 frames each gives
            // frame 12.
            Assert.Equal(new[] { "100", "80", "12" }, (string[])overlay.cornerSpeedResultList[0]);
        }
    }
}
