/*
 * Keeps one ProjectData for the session and fills it from file dialogs: logs through GPSReadData,
 * courses block by block, and videos through an ffprobe child process. Each load redraws the map,
 * and the drawing scale is kept so that map clicks can be turned back into degrees. Pairs of
 * clicks become the control line and then sector lines, after which both logs are split into laps
 * again. The lap list, graph and layout windows receive this same ProjectData instance, and they
 * open only once log 1 has laps. The overlay is written on a BackgroundWorker whose progress and
 * result come back to the status line.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using GPSLoggerVideoLink3.Common;
using GPSLoggerVideoLink3.Controls;
using GPSLoggerVideoLink3.Data;
using GPSLoggerVideoLink3.Properties;

namespace GPSLoggerVideoLink3.Window
{
    /// <summary>
    /// The main window: opens the GPS logs, the course and the videos into one project, shows
    /// them on a map where two clicks set the control line and each further pair a sector line,
    /// splits the logs into laps, and opens the lap list, the graph, the layout editor and the
    /// overlay writer.
    /// </summary>
    public class MainWindow : Form
    {
        /// <summary>
        /// At most this many sector lines can be set.
        /// </summary>
        public const int MAX_SECTOR_LINE = 10;

        /// <summary>
        /// The one project instance shared by reference with every window opened from here, so a
        /// change made in any of them is seen by all.
        /// </summary>
        public ProjectData prjData = new ProjectData();
        /// <summary>
        /// The sector the graph window starts its laps at (0 the control line).
        /// </summary>
        public int startSector;
        /// <summary>
        /// The file names of log 1 and log 2, the data names of their laps.
        /// </summary>
        public string gpsDataName = "";
        public string gpsDataName2 = "";

        public PictureBox map = new PictureBox();
        public Label statusLabel = new Label();
        private FlowLayoutPanel commandPanel = new FlowLayoutPanel();
        /// <summary>
        /// The scale of the last map drawing, or null when there was nothing to draw; addLinePoint
        /// needs it to turn a click into degrees.
        /// </summary>
        private DrawGPSBaseData drawBaseData;
        /// <summary>
        /// The first click of a line pair, held until the second click; null when no pair is under
        /// way.
        /// </summary>
        private DPoint pendingLinePoint;

        public MainWindow()
        {
            Text = Resources.GPS_MainWnd_Title;
            ClientSize = new Size(900, 600);

            commandPanel.Dock = DockStyle.Left;
            commandPanel.Width = 150;
            commandPanel.FlowDirection = FlowDirection.TopDown;
            addCommand(Resources.GPS_SelectGPSLogger_Label1, new EventHandler(gpsLog1Button_Click));
            addCommand(Resources.GPS_SelectGPSLogger_Label2, new EventHandler(gpsLog2Button_Click));
            addCommand(Resources.GPS_SelectCourse_Label1, new EventHandler(courseButton_Click));
            addCommand(Resources.GPS_SelectVideo_Label1, new EventHandler(video1Button_Click));
            addCommand(Resources.GPS_SelectVideo_GroupBox_Sub + " 1", new EventHandler(subVideo1Button_Click));
            addCommand(Resources.GPS_SelectVideo_Label2, new EventHandler(video2Button_Click));
            addCommand(Resources.GPS_SelectVideo_GroupBox_Sub + " 2", new EventHandler(subVideo2Button_Click));
            addCommand(Resources.GPS_MainWnd_Button_ControlLine, new EventHandler(clearLinesButton_Click));
            addCommand(Resources.GPS_LapList_GroupBox1, new EventHandler(lapListButton_Click));
            addCommand(Resources.GPS_MainWnd_Button_Graph, new EventHandler(graphButton_Click));
            addCommand(Resources.GPS_MainWnd_Button_LayoutMain, new EventHandler(layout1Button_Click));
            addCommand(Resources.GPS_MainWnd_Button_LayoutSub, new EventHandler(layout2Button_Click));
            addCommand(Resources.GPS_MainWnd_Button_Create, new EventHandler(createButton_Click));

            statusLabel.Dock = DockStyle.Bottom;
            statusLabel.Height = 40;
            map.Dock = DockStyle.Fill;
            map.BackColor = Color.White;
            map.MouseClick += new MouseEventHandler(map_MouseClick);
            map.SizeChanged += new EventHandler(map_SizeChanged);
            // The Fill map is added first so that it is docked last and takes only the space that
            // the left panel and the status line leave.
            Controls.Add(map);
            Controls.Add(commandPanel);
            Controls.Add(statusLabel);

            // The readers and the overlay writer write into the temporary folder.
            Directory.CreateDirectory(GPSPath.temporaryDirPath);
        }

        /// <summary>
        /// Buttons stack top-down in the order of the calls.
        /// </summary>
        private void addCommand(string text, EventHandler handler)
        {
            Button button = new Button();
            button.Text = text;
            button.Width = 140;
            button.Click += handler;
            commandPanel.Controls.Add(button);
        }

        private void gpsLog1Button_Click(object sender, EventArgs e)
        {
            chooseGpsLog(true);
        }

        private void gpsLog2Button_Click(object sender, EventArgs e)
        {
            chooseGpsLog(false);
        }

        private void courseButton_Click(object sender, EventArgs e)
        {
            chooseCourse();
        }

        /// <summary>
        /// The video buttons pass one of the project's VideoInfo objects, and openVideo fills that
        /// object in place.
        /// </summary>
        private void video1Button_Click(object sender, EventArgs e)
        {
            chooseVideo(prjData.videoInfo1);
        }

        private void subVideo1Button_Click(object sender, EventArgs e)
        {
            chooseVideo(prjData.videoInfo1_sub);
        }

        private void video2Button_Click(object sender, EventArgs e)
        {
            chooseVideo(prjData.videoInfo2);
        }

        private void subVideo2Button_Click(object sender, EventArgs e)
        {
            chooseVideo(prjData.videoInfo2_sub);
        }

        /// <summary>
        /// The control line button clears every line; the lines themselves are set by clicking on
        /// the map.
        /// </summary>
        private void clearLinesButton_Click(object sender, EventArgs e)
        {
            clearLines();
        }

        private void lapListButton_Click(object sender, EventArgs e)
        {
            openLapList();
        }

        private void graphButton_Click(object sender, EventArgs e)
        {
            openGraph();
        }

        private void layout1Button_Click(object sender, EventArgs e)
        {
            openLayout(true);
        }

        private void layout2Button_Click(object sender, EventArgs e)
        {
            openLayout(false);
        }

        private void createButton_Click(object sender, EventArgs e)
        {
            createOverlay();
        }

        private void map_SizeChanged(object sender, EventArgs e)
        {
            redrawMap();
        }

        /// <summary>
        /// Shows a message in the status line.
        /// </summary>
        public void showMessage(string message)
        {
            statusLabel.Text = message;
        }

        /// <summary>
        /// A file dialog opening in the folder kept under folderType, which keeps the folder of
        /// the chosen file. Null when nothing is chosen.
        /// </summary>
        private string chooseFile(string folderType, string filter)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.InitialDirectory = GPSPath.getDataFolder(folderType);
                dialog.Filter = filter;
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return null;
                }
                // The folder is stored only after OK, so a cancelled dialog keeps the previous
                // folder.
                GPSPath.setDataFolder(folderType, Path.GetDirectoryName(dialog.FileName));
                return dialog.FileName;
            }
        }

        private void chooseGpsLog(bool isMain)
        {
            string path = chooseFile(GPSPath.REG_FOLDER_GPSLOGGER, Resources.GPS_FileFilter_LOGGER);
            if (path != null)
            {
                openGpsLog(path, isMain);
            }
        }

        private void chooseCourse()
        {
            string path = chooseFile(GPSPath.REG_FOLDER_COURSE, Resources.GPS_FileFilter_COURCE);
            if (path != null)
            {
                openCourse(path);
            }
        }

        private void chooseVideo(VideoInfo videoInfo)
        {
            string path = chooseFile(GPSPath.REG_FOLDER_VIDEO, Resources.GPS_FileFilter_VIDEO);
            if (path != null)
            {
                openVideo(path, videoInfo);
            }
        }

        /// <summary>
        /// Reads an NMEA text or .MP4 log into log 1 (isMain) or log 2; an .MP4 log is also that
        /// side's video. False with a message when the file holds no GPS rows.
        /// </summary>
        public bool openGpsLog(string path, bool isMain)
        {
            // Fewer than two rows counts as no data, so a log with a single row is refused as
            // well; the log already held on that side stays.
            ArrayList trajectory = GPSReadData.readNmeaData(path, prjData, isMain);
            if (trajectory.Count < 2)
            {
                showMessage(Resources.GPS_ErrorMsg_GPSLogger_NOData + " " + path);
                return false;
            }
            if (isMain)
            {
                prjData.gpsTrajectory = trajectory;
                gpsDataName = Path.GetFileName(path);
            }
            else
            {
                prjData.gpsTrajectory2 = trajectory;
                gpsDataName2 = Path.GetFileName(path);
            }
            // The extension is upper-cased first, so .mp4 matches too. The log is kept even when
            // reading the video then fails.
            if (".MP4".Equals(Path.GetExtension(path).ToUpper()))
            {
                openVideo(path, isMain ? prjData.videoInfo1 : prjData.videoInfo2);
            }
            // The redraw replaces the stored trajectory with the drawn rows before the split uses
            // it.
            redrawMap();
            splitLaps();
            return true;
        }

        /// <summary>
        /// Reads a .CSV or .CRS course block by block into the project.
        /// </summary>
        public bool openCourse(string path)
        {
            ArrayList course = new ArrayList();
            // Blocks are numbered from 1 and read until a block comes back empty; a file with two
            // blocks is read at 1 and 2, then stops at 3. Any extension other than .CRS is read as
            // CSV.
            for (int block = 1; ; block++)
            {
                ArrayList rows = Path.GetExtension(path).ToUpper().Equals(".CRS") ? GPSReadData.readCRS(path, block) : GPSReadData.readCSV(path, block);
                if (rows.Count <= 0)
                {
                    break;
                }
                course.AddRange(rows);
            }
            // On an empty result the previous course and its path stay in the project.
            if (course.Count == 0)
            {
                showMessage(Resources.GPS_ErrorMsg_Read_CourseData + " " + path);
                return false;
            }
            prjData.courseTrajectory = course;
            prjData.courseFilePath = path;
            redrawMap();
            return true;
        }

        /// <summary>
        /// Fills videoInfo from the file: frame size, frame rate and duration read by ffprobe.
        /// </summary>
        public bool openVideo(string path, VideoInfo videoInfo)
        {
            string output;
            try
            {
                // ffprobe is started by name, reads only the first video stream, and prints bare
                // key=value lines; the path is quoted so that spaces survive.
                ProcessStartInfo start = new ProcessStartInfo("ffprobe", "-v error -select_streams v:0 -show_entries stream=width,height,avg_frame_rate:format=duration -of default=noprint_wrappers=1 \"" + path + "\"");
                start.UseShellExecute = false;
                start.RedirectStandardOutput = true;
                start.CreateNoWindow = true;
                using (Process process = Process.Start(start))
                {
                    output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                }
            }
            catch (Win32Exception)
            {
                // If ffprobe cannot be started the output is empty, every value stays 0, and the
                // check below refuses the file.
                output = "";
            }
            int width = 0;
            int height = 0;
            double frameRate = 0;
            double duration = 0;
            foreach (string line in output.Split('\n'))
            {
                // Trim strips the \r of Windows line ends; a line without exactly one '=' is
                // skipped.
                string[] pair = line.Trim().Split('=');
                if (pair.Length != 2)
                {
                    continue;
                }
                if (pair[0] == "width")
                {
                    width = GPSCommon.toInt(pair[1]);
                }
                else if (pair[0] == "height")
                {
                    height = GPSCommon.toInt(pair[1]);
                }
                else if (pair[0] == "avg_frame_rate")
                {
                    // A rate such as 30000/1001 gives 29.97; 0/0 gives 0 and the file is refused;
                    // a value with no slash is divided by 1.
                    string[] ratio = pair[1].Split('/');
                    double denominator = (ratio.Length == 2) ? double.Parse(ratio[1], CultureInfo.InvariantCulture) : 1;
                    frameRate = (denominator != 0) ? double.Parse(ratio[0], CultureInfo.InvariantCulture) / denominator : 0;
                }
                else if (pair[0] == "duration")
                {
                    // When duration cannot be parsed, TryParse leaves it at 0; a zero duration is
                    // not refused.
                    double.TryParse(pair[1], NumberStyles.Float, CultureInfo.InvariantCulture, out duration);
                }
            }
            // On failure videoInfo is left untouched.
            if (width == 0 || height == 0 || frameRate == 0)
            {
                showMessage(Resources.GPS_ErrorMsg_InvalidResolution + " " + path);
                return false;
            }
            videoInfo.videoFilePath = path;
            videoInfo.videoImageSourceWidth = width;
            videoInfo.videoImageSourceHeight = height;
            videoInfo.videoEncodedFrameRate = frameRate;
            videoInfo.videoDuration = duration;
            videoInfo.videoCurrentPosition = 0;
            showMessage(Path.GetFileName(path) + ": " + width + "x" + height + ", " + frameRate.ToString("0.##", CultureInfo.InvariantCulture) + " fps, " + duration.ToString("0.#", CultureInfo.InvariantCulture) + " s");
            return true;
        }

        /// <summary>
        /// Draws the course, both logs with their start, end and stop marks, and the lines on the
        /// map; the logs' rows come back with their map pixels in fields 13 and 14.
        /// </summary>
        public void redrawMap()
        {
            // A map of zero size, as when the window is minimized, keeps its old image.
            if (map.Width <= 0 || map.Height <= 0)
            {
                return;
            }
            Bitmap image = new Bitmap(map.Width, map.Height);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(Color.White);
                // Both flags are filled through ref by the scale calls below, then stored in the
                // project for getMapPoint.
                bool isWest = false;
                bool isSouth = false;
                DrawGPSBaseData baseData = GPSDrawData.drawBaseData_Initialize();
                bool hasData = false;
                // The scale grows over both logs by passing the previous baseData back in; the
                // course sets the scale only when no log is loaded.
                foreach (ArrayList trajectory in new ArrayList[] { prjData.gpsTrajectory, prjData.gpsTrajectory2 })
                {
                    if (trajectory.Count > 0)
                    {
                        baseData = GPSDrawData.getDrawBaseData(g, trajectory, baseData, 5, 3, true, ref isWest, ref isSouth);
                        hasData = true;
                    }
                }
                if (!hasData && prjData.courseTrajectory.Count > 0)
                {
                    baseData = GPSDrawData.getDrawBaseData(g, prjData.courseTrajectory, baseData, 0, 1, false, ref isWest, ref isSouth);
                    hasData = true;
                }
                // With nothing to draw, the scale is set to null, so map clicks are refused until
                // a log is loaded.
                drawBaseData = hasData ? baseData : null;
                if (!hasData)
                {
                    map.Image = image;
                    return;
                }
                prjData.isWestLongitude = isWest;
                prjData.isSouthLatitude = isSouth;
                if (prjData.courseTrajectory.Count > 0)
                {
                    GPSDrawData.DrawCause(prjData.courseTrajectory, g, Pens.Gray, baseData, ref isWest, ref isSouth);
                }
                if (prjData.gpsTrajectory.Count > 0)
                {
                    // The returned rows, with their pixel fields, replace the stored trajectory.
                    prjData.gpsTrajectory = drawLog(g, prjData.gpsTrajectory, Color.Red, baseData);
                }
                if (prjData.gpsTrajectory2.Count > 0)
                {
                    prjData.gpsTrajectory2 = drawLog(g, prjData.gpsTrajectory2, Color.Green, baseData);
                }
                drawLine(g, prjData.controlLineInfo, Color.Blue, baseData);
                foreach (LineInfo sectorLine in prjData.sectorLineInfo)
                {
                    drawLine(g, sectorLine, Color.Orange, baseData);
                }
            }
            map.Image = image;
        }

        private ArrayList drawLog(Graphics g, ArrayList trajectory, Color color, DrawGPSBaseData baseData)
        {
            ArrayList result;
            using (Pen pen = new Pen(color))
            {
                result = GPSDrawData.DrawGps(trajectory, g, pen, baseData);
            }
            GPSDrawData.drawGPSDecorPoint(baseData, g, result, GPSDrawData.CONS_GPSTRAJECTORY_GPSPOINT_DECOEMODE_START);
            GPSDrawData.drawGPSDecorPoint(baseData, g, result, GPSDrawData.CONS_GPSTRAJECTORY_GPSPOINT_DECOEMODE_END);
            GPSDrawData.drawGPSDecorPoint(baseData, g, result, GPSDrawData.CONS_GPSTRAJECTORY_GPSPOINT_DECOEMODE_STOP);
            return result;
        }

        private void drawLine(Graphics g, LineInfo line, Color color, DrawGPSBaseData baseData)
        {
            // A start X of 0 counts as an unset line, the same test used by addLinePoint and
            // splitLaps.
            if (line.gpsPointStartX == 0)
            {
                return;
            }
            using (Pen pen = new Pen(color, 2))
            {
                g.DrawLine(pen, getMapPoint(line.gpsPointStartX, line.gpsPointStartY, baseData), getMapPoint(line.gpsPointEndX, line.gpsPointEndY, baseData));
            }
        }

        /// <summary>
        /// The map pixel of a point in degrees, through the NMEA text the map reads.
        /// </summary>
        private Point getMapPoint(double x, double y, DrawGPSBaseData baseData)
        {
            // The point is written into a 17-field row shaped like a log row, with latitude, N/S,
            // longitude and E/W in fields 3 to 6, so that the log's pixel lookup can place it.
            string[] nmea = GPSAnalyze.convLatLongtoNMEA(new DPoint(x, y), prjData.isSouthLatitude, prjData.isWestLongitude);
            string[] sample = new string[17];
            sample[3] = nmea[1];
            sample[4] = prjData.isSouthLatitude ? "S" : "N";
            sample[5] = nmea[0];
            sample[6] = prjData.isWestLongitude ? "W" : "E";
            return GPSDrawData.GetBitMapPosition(baseData, new Point(map.Width, map.Height), sample, true);
        }

        private void map_MouseClick(object sender, MouseEventArgs e)
        {
            addLinePoint(e.Location);
        }

        /// <summary>
        /// A click on the map: the second click of a pair sets the control line, or adds a
        /// sector line once the control line is set, and both logs are split again.
        /// </summary>
        public void addLinePoint(Point position)
        {
            // A course alone gives a scale but is still refused: at least one log must be loaded.
            if (drawBaseData == null || (prjData.gpsTrajectory.Count == 0 && prjData.gpsTrajectory2.Count == 0))
            {
                showMessage(Resources.GPS_ErrorMsg_Check_NoData);
                return;
            }
            DPoint point = GPSDrawData.GetLongitudePosition(drawBaseData, new Point(map.Width, map.Height), position, 1.0);
            if (pendingLinePoint == null)
            {
                pendingLinePoint = point;
                return;
            }
            // The control line is taken while it is unset, and each later pair becomes a new
            // sector line. Clicks 1–2 set the control line and pairs 2 to 11 give sectors 1 to 10.
            // The second click of pair 12 is refused and the pending point is dropped.
            LineInfo line = (prjData.controlLineInfo.gpsPointStartX == 0) ? prjData.controlLineInfo : new LineInfo();
            if (line != prjData.controlLineInfo && prjData.sectorLineInfo.Count >= MAX_SECTOR_LINE)
            {
                pendingLinePoint = null;
                showMessage(Resources.GPS_EditControlLine_Message_MaxSector);
                return;
            }
            line.gpsPointStartX = pendingLinePoint.X;
            line.gpsPointStartY = pendingLinePoint.Y;
            line.gpsPointEndX = point.X;
            line.gpsPointEndY = point.Y;
            // Cleared before the split, so the next click starts a new pair.
            pendingLinePoint = null;
            if (line != prjData.controlLineInfo)
            {
                prjData.sectorLineInfo.Add(line);
            }
            splitLaps();
            redrawMap();
        }

        /// <summary>
        /// Removes the control and sector lines and the laps.
        /// </summary>
        public void clearLines()
        {
            // A fresh LineInfo replaces the control line, and both copies of the start sector go
            // back to 0.
            prjData.controlLineInfo = new LineInfo();
            prjData.sectorLineInfo.Clear();
            prjData.startSector = 0;
            startSector = 0;
            pendingLinePoint = null;
            splitLaps();
            redrawMap();
        }

        /// <summary>
        /// Splits each loaded log into laps at the lines and tells how many it found; without a
        /// line the logs have no laps.
        /// </summary>
        public void splitLaps()
        {
            // The texts of both logs are joined. They are shown only while a control or track line
            // is set, so loading a log with no line keeps the status line, for instance the video
            // details that openVideo just wrote for an .MP4 log.
            string message = "";
            if (prjData.gpsTrajectory.Count > 0)
            {
                message += splitLog(true, gpsDataName);
            }
            if (prjData.gpsTrajectory2.Count > 0)
            {
                message += splitLog(false, gpsDataName2);
            }
            if (prjData.controlLineInfo.gpsPointStartX != 0 || prjData.trackLineInfo.gpsPointStartX != 0)
            {
                showMessage(message);
            }
        }

        private string splitLog(bool isMain, string dataName)
        {
            string label = isMain ? Resources.GPS_SelectGPSLogger_Label1 : Resources.GPS_SelectGPSLogger_Label2;
            // When analyzeLap fails, only the no-line text is returned, with no lap count.
            if (!GPSAnalyze.analyzeLap(prjData, isMain, dataName))
            {
                return label + ": " + Resources.GPS_ErrorMsg_Check_NoLine + " ";
            }
            ArrayList lapDataList = isMain ? prjData.lapDataList : prjData.lapDataList2;
            return label + ": " + lapDataList.Count + " " + Resources.GPS_Report_Lap + " ";
        }

        /// <summary>
        /// Whether the lap based parts can open: log 1 split into laps and, when a video is
        /// given, that video chosen. Otherwise it says what is missing.
        /// </summary>
        private bool checkLapData(VideoInfo video, string noVideoMessage)
        {
            // Checks run in order and only the first missing item is reported. Log 2 is never
            // required here.
            string missing = null;
            if (prjData.gpsTrajectory.Count == 0)
            {
                missing = Resources.GPS_ErrorMsg_Check_NoData;
            }
            else if (prjData.lapDataList.Count == 0)
            {
                missing = Resources.GPS_ErrorMsg_Check_NoControlLine;
            }
            else if (video != null && video.videoFilePath.Equals(""))
            {
                missing = noVideoMessage;
            }
            if (missing != null)
            {
                showMessage(missing);
            }
            return missing == null;
        }

        /// <summary>
        /// Non-modal and owned by this window; null when the check refuses.
        /// </summary>
        public GPSLapDataControlForm openLapList()
        {
            if (!checkLapData(null, null))
            {
                return null;
            }
            GPSLapDataControlForm form = new GPSLapDataControlForm(prjData, this);
            form.Show(this);
            return form;
        }

        public GPSGraphWindow openGraph()
        {
            if (!checkLapData(null, null))
            {
                return null;
            }
            // The window gets the project and this window before Show, and initWindow runs only
            // after Show.
            GPSGraphWindow window = new GPSGraphWindow();
            window.prjData = prjData;
            window.mainWnd = this;
            window.Show();
            window.initWindow();
            return window;
        }

        public GPSLayoutControlForm openLayout(bool isMain)
        {
            // Each layout side requires log 1's laps and that side's video.
            if (!checkLapData(isMain ? prjData.videoInfo1 : prjData.videoInfo2, isMain ? Resources.GPS_ErrorMsg_Check_NoVideo1 : Resources.GPS_ErrorMsg_Check_NoVideo2))
            {
                return null;
            }
            GPSLayoutControlForm form = new GPSLayoutControlForm(prjData, isMain);
            form.Show(this);
            return form;
        }

        /// <summary>
        /// Writes the overlay data and AviSynth scripts of video 1, and of video 2 when it is set,
        /// in the background, then shows the scripts' paths.
        /// </summary>
        public BackgroundWorker createOverlay()
        {
            // Only video 1 is required; video 2 is added when it is set. The worker is returned so
            // callers can follow it, and null is returned when the check refuses.
            if (!checkLapData(prjData.videoInfo1, Resources.GPS_ErrorMsg_Check_NoVideo1))
            {
                return null;
            }
            BackgroundWorker worker = new BackgroundWorker();
            worker.WorkerReportsProgress = true;
            worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            worker.ProgressChanged += new ProgressChangedEventHandler(worker_ProgressChanged);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);
            worker.RunWorkerAsync();
            return worker;
        }

        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // This runs off the UI thread; the returned paths travel in e.Result to the completed
            // handler.
            e.Result = writeOverlay((BackgroundWorker)sender);
        }

        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            showMessage(Resources.GPS_Common_Message_Progress + " " + e.ProgressPercentage + "%");
        }

        /// <summary>
        /// Shows the scripts' paths, or the error that stopped the overlay.
        /// </summary>
        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Error is tested first because reading Result after a failed DoWork throws.
            showMessage((e.Error != null) ? Resources.GPS_ErrorMsg_OutputTemporaryFile + " " + e.Error.Message : Resources.GPS_MainWnd_Message_StartCreateMovie + " " + string.Join(", ", (string[])e.Result));
        }

        /// <summary>
        /// The overlay of video 1, then of video 2 when it is set; the paths of the scripts.
        /// </summary>
        public string[] writeOverlay(BackgroundWorker worker)
        {
            // Field 8 is the lap distance and field 7 the speed, both parsed culture-free. The
            // maxima are taken over both logs, so both overlays share one scale; laps of 1.2 and
            // 1.25 km in log 1 and 1.3 km in log 2 give 1.3. A log with no laps adds nothing.
            float[][] lapLengthList = { getLapDistances(prjData.lapDataList), getLapDistances(prjData.lapDataList2) };
            float maxLapLength = 0;
            float maxSpeed = 0;
            foreach (ArrayList lapDataList in new ArrayList[] { prjData.lapDataList, prjData.lapDataList2 })
            {
                foreach (string[] lapData in lapDataList)
                {
                    maxLapLength = Math.Max(maxLapLength, float.Parse(lapData[8], CultureInfo.InvariantCulture));
                    maxSpeed = Math.Max(maxSpeed, float.Parse(lapData[7], CultureInfo.InvariantCulture));
                }
            }
            int bestLap = GPSLapDataControlForm.getBestLap(prjData.lapDataList, 0);
            GPSCreateTemporary createTemporary = new GPSCreateTemporary(prjData, new ArrayList(), new ArrayList(), bestLap, maxLapLength, maxSpeed, lapLengthList);
            ArrayList paths = new ArrayList();
            // Video 1 is always written first, so the first path returned belongs to it.
            paths.Add(createTemporary.outputTemporaryFile(worker, true));
            // Video 2 is written only when its path is set and log 2 has laps.
            if (!prjData.videoInfo2.videoFilePath.Equals("") && prjData.lapDataList2.Count > 0)
            {
                // Video 2's sector gaps compare with log 2's own best lap.
                createTemporary = new GPSCreateTemporary(prjData, new ArrayList(), new ArrayList(), GPSLapDataControlForm.getBestLap(prjData.lapDataList2, 0), maxLapLength, maxSpeed, lapLengthList);
                paths.Add(createTemporary.outputTemporaryFile(worker, false));
            }
            // Converted to string[] because the completed handler casts Result to that type.
            return (string[])paths.ToArray(typeof(string));
        }

        /// <summary>
        /// The distance of each lap in km (column 8 of the lap rows).
        /// </summary>
        private static float[] getLapDistances(ArrayList lapDataList)
        {
            // One entry per lap, in the order of the lap list.
            float[] distances = new float[lapDataList.Count];
            for (int i = 0; i < lapDataList.Count; i++)
            {
                distances[i] = float.Parse(((string[])lapDataList[i])[8], CultureInfo.InvariantCulture);
            }
            return distances;
        }
    }
}
