using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using GPSLoggerVideoLink3.Data;

namespace GPSLoggerVideoLink3.Common
{
    /// <summary>
    /// The overlay data of one side that GPSCreateTemporary gathers: the placed parts and their
    /// images, the rendered text parts, the laps and samples, the corner speeds, the course
    /// diagram and the speed graph. Save writes it serialized to the .tmp file that the
    /// AviSynth superimpose filter reads.
    /// </summary>
    [Serializable]
    public class GPSTemporaryImageFile
    {
        // What is shown
        public bool isDispCourse;
        public bool isDispLapTime;
        public bool isDispSpeedMeter;
        public bool isDispGSensor;
        public bool isDispDistance;
        public bool isDispGraph;

        // Video and samples
        public double fps;
        public int gpsRate;
        public float magnification;
        public ArrayList GpsDataList;
        public ArrayList GpsDataList2;
        public ArrayList lapDataList;
        public ArrayList lapDataList1;
        public ArrayList lapDataList2;
        public ArrayList coursesList;

        // Speed meter
        public Image speedMeterImage;
        public Point speedMeterDispPos;
        public int speedMeterLineLength;
        public int speedMeterBackLength;
        public int speedMeterLineThick;
        public int speedMeterStartAngle;
        public int speedMeterEndAngle;
        public Color speedMeterLineColor;
        public int speedMeterMaxSpeed;
        public Point speedMeterCenter;
        public Point speedMeterNumberDispPos;

        // Lap panel and distance
        public Image lapPanelImage;
        public Point lapPanelPos;
        public Point lapNumber1Pos;
        public Point lapNumber2Pos;
        public Point lapNumber3Pos;
        public Point lapNumber4Pos;
        public Image distancePanelImage;
        public Point distancePanelPos;
        public Point distanceNumberPos;
        public int distanceFontSize;

        // G-sensor
        public Image GSensorImage;
        public Point GSensorDispPos;
        public int GSensorLength;
        public Point GSensorCenter;
        public bool isMax4G;

        // Sub camera frame, title image, graph and course
        public Point frameImageSize;
        public Point frameImageDispPos;
        public Image titleImage;
        public Point titleImagePos;
        public Point graphPos;
        public RectangleF rectGraphImage;
        public float maxLapDistance;
        public float maxSpeed;
        public float[] lapDistanceList1;
        public float[] lapDistanceList2;
        public Point coursesDispPos;
        public int rectCourseDiagramImageSetting;
        public RectangleF rectCourseDiagramImage;
        public int pointFontSize;

        // Laps
        public int startFrame;
        public int startLAP;
        public int endLAP;
        public int compareLAP;
        public int endLapTimeSec;
        public int existsFormationLAP;
        public int offsetSectorPointer;
        public int seekTime;
        public int totalLapCount;
        public int startLapCount;
        public int startLapCount2;
        public int endLapCount;
        public int baseTimeFrameNo;
        public int startLapFrameNo;
        public DateTime baseLapTime;
        public int bestLapCount;
        public DateTime bestLapTime;
        public DPoint ctrlLineStart;
        public DPoint ctrlLineEnd;
        public int offsetFrameCount;
        public int cornerSpeedThreshold;

        // Filled by Save
        /// <summary>
        /// The start lap's first sample.
        /// </summary>
        public int startGPSDataPosition;
        /// <summary>
        /// One { top km/h, bottom km/h, frame of the bottom from the output start } per corner.
        /// </summary>
        public ArrayList cornerSpeedResultList = new ArrayList();
        public Image courseImage;
        public Image graphImage;

        // Rendered text parts
        /// <summary>
        /// One set per createNumberParts call: the images of "0" to "9", ":" and ".".
        /// </summary>
        public ArrayList numberPartsList = new ArrayList();
        public Image[] distanceNumberParts;
        public Image[] lapPanelParts1;
        public Image[] lapPanelParts2;
        public Image coursePointParts1;
        public Image coursePointParts2;
        public Image coursePointParts3;
        public Image distanceLabelParts;

        private const string NUMBER_CHARS = "0123456789:.";
        private static readonly string[] LAP_PANEL_TEXTS = { "LAP", "TIME", "BEST", "GAP" };

        /// <summary>
        /// Video frames from the start lap's first sample to the end lap's last sample.
        /// </summary>
        public int frameSpan
        {
            get
            {
                int count = 0;
                foreach (string[] data in GpsDataList)
                {
                    int lap = GPSCommon.toInt(data[15]);
                    if (data[15] != null && lap >= startLAP && lap <= endLAP)
                    {
                        count++;
                    }
                }
                return (int)(count * fps / gpsRate);
            }
        }

        /// <summary>
        /// A lap time such as "1:23.456" as a time of day on the first day.
        /// </summary>
        public DateTime convStr2Time(string time)
        {
            return DateTime.MinValue.Add(TimeSpan.Parse(GPSCommon.getExactTime(time), CultureInfo.InvariantCulture));
        }

        public void createNumberParts(Color color, Font font)
        {
            createNumberParts(color, font, false);
        }

        /// <summary>
        /// Renders the digits, ":" and "." in one colour and font; the distance set is also kept
        /// apart.
        /// </summary>
        public void createNumberParts(Color color, Font font, bool isDistance)
        {
            Image[] parts = new Image[NUMBER_CHARS.Length];
            for (int i = 0; i < NUMBER_CHARS.Length; i++)
            {
                parts[i] = renderText(NUMBER_CHARS[i].ToString(), color, font);
            }
            numberPartsList.Add(parts);
            if (isDistance)
            {
                distanceNumberParts = parts;
            }
        }

        /// <summary>
        /// The labels of the lap panel rows for the main lap.
        /// </summary>
        public void createLapPanelPartsSet1(Color color, Font font)
        {
            lapPanelParts1 = renderTexts(LAP_PANEL_TEXTS, color, font);
        }

        /// <summary>
        /// The labels of the lap panel rows for the compared lap.
        /// </summary>
        public void createLapPanelPartsSet2(Color color, Font font)
        {
            lapPanelParts2 = renderTexts(LAP_PANEL_TEXTS, color, font);
        }

        /// <summary>
        /// The position mark of log 1 on the course diagram.
        /// </summary>
        public void createCoursePointParts1(string mark, Font font)
        {
            coursePointParts1 = renderText(mark, Color.Red, font);
        }

        /// <summary>
        /// The position mark of log 2 on the course diagram.
        /// </summary>
        public void createCoursePointParts2(string mark, Font font)
        {
            coursePointParts2 = renderText(mark, Color.LightGreen, font);
        }

        /// <summary>
        /// The point of the G-sensor.
        /// </summary>
        public void createCoursePointParts3(string mark, Font font)
        {
            coursePointParts3 = renderText(mark, Color.Yellow, font);
        }

        public void createDistanceLabelParts(string text, Font font)
        {
            distanceLabelParts = renderText(text, Color.Yellow, font);
        }

        private static Image[] renderTexts(string[] texts, Color color, Font font)
        {
            Image[] parts = new Image[texts.Length];
            for (int i = 0; i < texts.Length; i++)
            {
                parts[i] = renderText(texts[i], color, font);
            }
            return parts;
        }

        /// <summary>
        /// The text on a transparent image just large enough for it.
        /// </summary>
        private static Image renderText(string text, Color color, Font font)
        {
            SizeF size;
            using (Bitmap measure = new Bitmap(1, 1))
            using (Graphics g = Graphics.FromImage(measure))
            {
                size = g.MeasureString(text, font);
            }
            Bitmap image = new Bitmap(Math.Max(1, (int)Math.Ceiling(size.Width)), Math.Max(1, (int)Math.Ceiling(size.Height)));
            using (Graphics g = Graphics.FromImage(image))
            using (Brush brush = new SolidBrush(color))
            {
                g.Clear(Color.Transparent);
                g.TextRenderingHint = TextRenderingHint.AntiAlias;
                g.DrawString(text, font, brush, 0, 0);
            }
            return image;
        }

        /// <summary>
        /// Finds the corners, draws the course diagram and the speed graph, and writes this
        /// object with its images to path.
        /// </summary>
        public void Save(string path, BackgroundWorker worker)
        {
            startGPSDataPosition = int.Parse(((string[])lapDataList[startLAP])[9]);
            int outputStart = startGPSDataPosition + offsetSectorPointer;
            int outputEnd = int.Parse(((string[])lapDataList[endLAP])[10]);
            cornerSpeedResultList = findCorners(outputStart, outputEnd);
            worker.ReportProgress(20);

            courseImage = drawCourse();
            worker.ReportProgress(50);

            if (isDispGraph)
            {
                graphImage = drawSpeedGraph();
            }
            worker.ReportProgress(80);

            using (FileStream stream = File.Create(path))
            {
                new BinaryFormatter().Serialize(stream, this);
            }
            worker.ReportProgress(90);
        }

        /// <summary>
        /// A corner is a top speed followed by a bottom speed at least cornerSpeedThreshold km/h
        /// lower, found when the speed rises again after the bottom.
        /// </summary>
        private ArrayList findCorners(int outputStart, int outputEnd)
        {
            ArrayList corners = new ArrayList();
            double top = getSpeed(outputStart);
            double bottom = top;
            int bottomIndex = outputStart;
            for (int i = outputStart + 1; i <= outputEnd && i < GpsDataList.Count; i++)
            {
                double speed = getSpeed(i);
                if (speed < bottom)
                {
                    bottom = speed;
                    bottomIndex = i;
                }
                else if (speed > bottom)
                {
                    if (top - bottom >= cornerSpeedThreshold)
                    {
                        int frame = (int)((bottomIndex - outputStart) * fps / gpsRate);
                        corners.Add(new string[] { ((int)Math.Round(top)).ToString(), ((int)Math.Round(bottom)).ToString(), frame.ToString() });
                        top = speed;
                        bottom = speed;
                        bottomIndex = i;
                    }
                    else if (speed > top)
                    {
                        top = speed;
                        bottom = speed;
                        bottomIndex = i;
                    }
                }
            }
            return corners;
        }

        /// <summary>
        /// Speed of sample i in km/h.
        /// </summary>
        private double getSpeed(int i)
        {
            return double.Parse(((string[])GpsDataList[i])[7], CultureInfo.InvariantCulture) * 1.852;
        }

        private Image drawCourse()
        {
            Size size = (rectCourseDiagramImageSetting == 1) ? Size.Round(rectCourseDiagramImage.Size) : new Size(200, 200);
            Bitmap image = new Bitmap(Math.Max(1, size.Width), Math.Max(1, size.Height));
            using (Graphics g = Graphics.FromImage(image))
            using (Pen coursePen = new Pen(Color.Gray, 3))
            using (Pen trackPen = new Pen(Color.White, 2))
            {
                g.Clear(Color.Transparent);
                bool isWest = false;
                bool isSouth = false;
                DrawGPSBaseData baseData = GPSDrawData.getDrawBaseData(g, GpsDataList, GPSDrawData.drawBaseData_Initialize(), 5, 3, true, ref isWest, ref isSouth);
                if (coursesList != null && coursesList.Count > 0)
                {
                    GPSDrawData.DrawCause(coursesList, g, coursePen, baseData, ref isWest, ref isSouth);
                }
                GPSDrawData.DrawGps(GpsDataList, g, trackPen, baseData);
            }
            return image;
        }

        private Image drawSpeedGraph()
        {
            Bitmap image = new Bitmap(Math.Max(1, (int)rectGraphImage.Width), Math.Max(1, (int)rectGraphImage.Height));
            using (Graphics g = Graphics.FromImage(image))
            using (Pen framePen = new Pen(Color.Gray))
            using (Pen lapPen = new Pen(Color.Red, 2))
            using (Font font = new Font(GPSCommon.getFontName(), 8))
            {
                g.Clear(Color.Transparent);
                RectangleF rect = new RectangleF(0, 0, image.Width, image.Height);
                GPSDrawData.DrawGraphFrame(g, framePen, framePen, framePen, font, Brushes.White, rect, maxLapDistance, font.Size, maxSpeed);
                ArrayList lapListInfo = GPSDrawData.AnalyzeLapList(GpsDataList, lapDataList);
                int boxHeight = (int)(rect.Height - 3 - font.Size);
                for (int lap = startLAP; lap <= endLAP; lap++)
                {
                    GPSDrawData.DrawGraph(GpsDataList, lapListInfo, lap, g, lapPen, rect, boxHeight, maxLapDistance, lapDistanceList1, font.Size, maxSpeed);
                }
            }
            return image;
        }
    }
}
