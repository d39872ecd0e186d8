using System;
using System.Collections;
using System.Drawing;

namespace GPSLoggerVideoLink3.Data
{
    /// <summary>
    /// Everything one project holds: the logs and their laps, the course, the control and
    /// sector lines, the videos and the overlay layout of each side. Fields ending in 2 belong
    /// to log 2 and its video.
    /// </summary>
    public class ProjectData
    {
        // GPS logs, laps and sectors: ArrayLists of string[] rows (a sample, a lap, the output
        // and compare flags of a lap, the sector times of a lap)
        public ArrayList gpsTrajectory = new ArrayList();
        public ArrayList gpsTrajectory2 = new ArrayList();
        public ArrayList lapDataList = new ArrayList();
        public ArrayList lapDataList2 = new ArrayList();
        public ArrayList lapDataOutputList = new ArrayList();
        public ArrayList lapDataOutputList2 = new ArrayList();
        public ArrayList sectorDataList = new ArrayList();
        public ArrayList sectorDataList2 = new ArrayList();
        /// <summary>
        /// Samples a second; 0 while the log is not loaded.
        /// </summary>
        public int gpsRate = 0;
        public int gpsRate2 = 0;
        public int invalidDataCount = 0;
        public int invalidDataCount2 = 0;
        public bool isExistsFormationLap = false;
        public bool isExistsFormationLap2 = false;
        public bool isSouthLatitude = false;
        public bool isWestLongitude = false;

        // Course and lines
        public string courseFilePath = "";
        public ArrayList courseTrajectory = new ArrayList();
        public LineInfo controlLineInfo = new LineInfo();
        public LineInfo trackLineInfo = new LineInfo();
        /// <summary>
        /// LineInfo entries, at most ten.
        /// </summary>
        public ArrayList sectorLineInfo = new ArrayList();
        public int startSector = 0;

        // Videos
        public VideoInfo videoInfo1 = new VideoInfo();
        public VideoInfo videoInfo2 = new VideoInfo();
        public VideoInfo videoInfo1_sub = new VideoInfo();
        public VideoInfo videoInfo2_sub = new VideoInfo();
        /// <summary>
        /// Seconds of video before the first lap and after the last one.
        /// </summary>
        public double superimposeTiming = 0;
        public double superimposeTiming2 = 0;
        public int superimposeAfterTiming = 0;
        public int superimposeAfterTiming2 = 0;

        // Overlay settings
        /// <summary>
        /// Smallest drop in km/h from a top speed to the following bottom speed that counts as a
        /// corner.
        /// </summary>
        public int cornerSpeedThreshold = 20;
        public int cornerSpeedThreshold2 = 20;
        /// <summary>
        /// Seconds a corner speed or a sector time stays on screen.
        /// </summary>
        public int dispCornerSpeedTime = 3;
        public int dispCornerSpeedTime2 = 3;
        public int dispSectorTime = 3;
        public int dispSectorTime2 = 3;
        public float fontSizeTitle = 20;
        public float fontSizeTitle2 = 20;
        public float fontSizeCornerSpeed = 20;
        public float fontSizeCornerSpeed2 = 20;
        public float fontSizeSectorTime = 20;
        public float fontSizeSectorTime2 = 20;
        public int speedMeterDesign = 0;
        public int speedMeterDesign2 = 0;
        public int gSensorDesign = 0;
        public int gSensorDesign2 = 0;
        public int speedMeterZoom = 1;
        public int speedMeterZoom2 = 1;
        public int gSensorZoom = 1;
        public int gSensorZoom2 = 1;
        public int lapTimeZoom = 1;
        public int lapTimeZoom2 = 1;
        public string[] videoTitleLines = new string[0];
        public string[] videoTitleLines2 = new string[0];
        public string imagePath = "";
        public string imagePath2 = "";
        public bool isFixedSizeImage = false;

        // Layout: a "Setting" of 0 is the default placement, 1 placed by the user.
        public RectangleF rectCourseDiagramImage;
        public RectangleF rectCourseDiagramImage2;
        public int rectCourseDiagramImageSetting = 0;
        public int rectCourseDiagramImageSetting2 = 0;
        public bool rectCourseDiagramImageDispFlg = true;
        public bool rectCourseDiagramImageDispFlg2 = true;
        public RectangleF rectSpeedMeterImage;
        public RectangleF rectSpeedMeterImage2;
        public int rectSpeedMeterImageSetting = 0;
        public int rectSpeedMeterImageSetting2 = 0;
        public bool rectSpeedMeterImageDispFlg = true;
        public bool rectSpeedMeterImageDispFlg2 = true;
        public RectangleF rectGSensorImage;
        public RectangleF rectGSensorImage2;
        public int rectGSensorImageSetting = 0;
        public int rectGSensorImageSetting2 = 0;
        public bool rectGSensorImageDispFlg = true;
        public bool rectGSensorImageDispFlg2 = true;
        public RectangleF rectLapTimeImage;
        public RectangleF rectLapTimeImage2;
        public int rectLapTimeImageSetting = 0;
        public int rectLapTimeImageSetting2 = 0;
        public bool rectLapTimeImageDispFlg = true;
        public bool rectLapTimeImageDispFlg2 = true;
        public RectangleF rectDistanceImage;
        public RectangleF rectDistanceImage2;
        public int rectDistanceImageSetting = 0;
        public int rectDistanceImageSetting2 = 0;
        public bool rectDistanceImageDispFlg = true;
        public bool rectDistanceImageDispFlg2 = true;
        public RectangleF rectGraph;
        public RectangleF rectGraph2;
        public int rectGraphSetting = 0;
        public int rectGraphSetting2 = 0;
        public bool rectGraphDispFlg = true;
        public bool rectGraphDispFlg2 = true;
        public RectangleF rectSubCameraImage;
        public RectangleF rectSubCameraImage2;
        public int rectSubCameraImageSetting = 0;
        public int rectSubCameraImageSetting2 = 0;
        public bool rectSubCameraImageDispFlg = true;
        public bool rectSubCameraImageDispFlg2 = true;
        public bool rectSubCameraImageMirrorDispFlg = false;
        public bool rectSubCameraImageMirrorDispFlg2 = false;
        public bool rectSubCameraImageChangeMainFlg = false;
        public bool rectSubCameraImageChangeMainFlg2 = false;
        /// <summary>
        /// The title image (imagePath).
        /// </summary>
        public RectangleF rectImage;
        public RectangleF rectImage2;
        public PointF posTitle;
        public PointF posTitle2;
        public int posTitleSetting = 0;
        public int posTitleSetting2 = 0;
        public bool posTitleDispFlg = true;
        public bool posTitleDispFlg2 = true;
        public PointF posCornerSpeed;
        public PointF posCornerSpeed2;
        public int posCornerSpeedSetting = 0;
        public int posCornerSpeedSetting2 = 0;
        public bool posCornerSpeedDispFlg = true;
        public bool posCornerSpeedDispFlg2 = true;
        public PointF posSectorTime;
        public PointF posSectorTime2;
        public int posSectorTimeSetting = 0;
        public int posSectorTimeSetting2 = 0;
        public bool posSectorTimeDispFlg = true;
        public bool posSectorTimeDispFlg2 = true;
    }
}
