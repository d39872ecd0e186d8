/*
 * Loads one side's overlay parts (their positions, zoom levels, font sizes and shown flags) from
 * that side's project fields into a GPSPartsLayout, painted over a black frame scaled from the
 * video size. The check boxes show or hide parts, the text box sets the title lines, and the file
 * button places a title image. layoutFrame keeps rate and padding, the screen mapping shared by
 * painting, image placement and writeLayout. OK writes every part back into the side's fields;
 * Cancel closes without writing. The two static methods give the meter and G-sensor images and how
 * they are drawn on each zoom level.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GPSLoggerVideoLink3.Common;
using GPSLoggerVideoLink3.Data;
using GPSLoggerVideoLink3.Properties;

namespace GPSLoggerVideoLink3.Controls
{
    /// <summary>
    /// The layout editor of one side's overlay around GPSPartsLayout.
    /// </summary>
    public class GPSLayoutControlForm : Form
    {
        public ProjectData prjData;
        public bool isMain;
        internal GPSPartsLayout partsLayout = new GPSPartsLayout();
        /// <summary>
        /// Indexed by part kind; a kind without a box stays null, which the loop at the end of
        /// loadLayout checks.
        /// </summary>
        public CheckBox[] partCheckBoxes = new CheckBox[GPSPartsLayout.SP_COUNT];
        public CheckBox mirrorCheckBox = new CheckBox();
        public CheckBox changeMainCheckBox = new CheckBox();
        public CheckBox imageFixedCheckBox = new CheckBox();
        public TextBox titleTextBox = new TextBox();
        /// <summary>
        /// The title image file; it is written back only when the image part is shown.
        /// </summary>
        private string imagePath;
        /// <summary>
        /// The source video size; when either is zero, layoutFrame leaves the scale and padding as
        /// they were.
        /// </summary>
        private int videoWidth;
        private int videoHeight;
        /// <summary>
        /// Screen pixels a video pixel, and the padding around the scaled frame.
        /// </summary>
        public double rate = 1;
        public double paddX;
        public double paddY;
        /// <summary>
        /// False until the first layoutFrame with a usable size, which chooses resizeDispPartsFirst
        /// exactly once.
        /// </summary>
        private bool isLaidOut;

        public GPSLayoutControlForm(ProjectData prjData, bool isMain)
        {
            this.prjData = prjData;
            this.isMain = isMain;
            VideoInfo videoInfo = isMain ? prjData.videoInfo1 : prjData.videoInfo2;
            videoWidth = videoInfo.videoImageSourceWidth;
            videoHeight = videoInfo.videoImageSourceHeight;
            imagePath = isMain ? prjData.imagePath : prjData.imagePath2;
            Text = isMain ? Resources.GPS_EditLayout_Title_Main : Resources.GPS_EditLayout_Title_Sub;
            ClientSize = new Size(1000, 560);

            FlowLayoutPanel settings = new FlowLayoutPanel();
            settings.Dock = DockStyle.Right;
            settings.Width = 200;
            settings.FlowDirection = FlowDirection.TopDown;
            addPartCheckBox(settings, GPSPartsLayout.SP_TITLE, Resources.GPS_EditLayout_CheckBox_Title);
            addPartCheckBox(settings, GPSPartsLayout.SP_COURSEDIAGRAM, Resources.GPS_EditLayout_CheckBox_Course);
            addPartCheckBox(settings, GPSPartsLayout.SP_SPEEDMETER, Resources.GPS_EditLayout_CheckBox_SpeedMeter);
            addPartCheckBox(settings, GPSPartsLayout.SP_GSENSOR, Resources.GPS_EditLayout_CheckBox_GSensor);
            addPartCheckBox(settings, GPSPartsLayout.SP_LAPTIME, Resources.GPS_EditLayout_CheckBox_LAPTime);
            addPartCheckBox(settings, GPSPartsLayout.SP_SUBCAMERA, Resources.GPS_EditLayout_CheckBox_SubFrame);
            addPartCheckBox(settings, GPSPartsLayout.SP_CORNERSPEED, Resources.GPS_EditLayout_CheckBox_CornerSpeed);
            addPartCheckBox(settings, GPSPartsLayout.SP_SECTORTIME, Resources.GPS_EditLayout_CheckBox_SectorTime);
            addPartCheckBox(settings, GPSPartsLayout.SP_DISTANCE, Resources.GPS_EditLayout_CheckBox_Distance);
            addPartCheckBox(settings, GPSPartsLayout.SP_GRAPH, Resources.GPS_EditLayout_CheckBox_Graph);
            addPartCheckBox(settings, GPSPartsLayout.SP_IMAGE, Resources.GPS_EditLayout_CheckBox_TitleImage);
            // The mirror and main-change flags are kept per side; the fixed-size image flag is one
            // flag shared by both sides.
            addCheckBox(settings, mirrorCheckBox, Resources.GPS_EditLayout_CheckBox_SubFrameMirror, isMain ? prjData.rectSubCameraImageMirrorDispFlg : prjData.rectSubCameraImageMirrorDispFlg2);
            addCheckBox(settings, changeMainCheckBox, Resources.GPS_EditLayout_CheckBox_SubMainChange, isMain ? prjData.rectSubCameraImageChangeMainFlg : prjData.rectSubCameraImageChangeMainFlg2);
            addCheckBox(settings, imageFixedCheckBox, Resources.GPS_EditLayout_ChecjBox_ImageScaleFixed, prjData.isFixedSizeImage);
            // Attached after Checked is set, so loading does not call setImageFixed.
            imageFixedCheckBox.CheckedChanged += new EventHandler(imageFixedCheckBox_CheckedChanged);
            Label titleLabel = new Label();
            titleLabel.Text = Resources.GPS_EditLayout_VideoTitle;
            settings.Controls.Add(titleLabel);
            titleTextBox.Multiline = true;
            titleTextBox.Size = new Size(190, 80);
            // Attached before the text is filled, so filling it pushes the title lines into the
            // part again.
            titleTextBox.TextChanged += new EventHandler(titleTextBox_TextChanged);
            settings.Controls.Add(titleTextBox);
            addButton(settings, Resources.GPS_FileReference_Button, new EventHandler(imageButton_Click));
            addButton(settings, Resources.GPS_EditLayout_Button_OK, new EventHandler(okButton_Click));
            addButton(settings, Resources.GPS_EditLayout_Button_Cancel, new EventHandler(cancelButton_Click));

            // The layout control is added first and the settings panel last, so the panel is
            // docked first at the right and the layout control fills what is left.
            partsLayout.Dock = DockStyle.Fill;
            partsLayout.BackColor = Color.DimGray;
            partsLayout.Paint += new PaintEventHandler(partsLayout_Paint);
            Controls.Add(partsLayout);
            Controls.Add(settings);
            // loadLayout must run before layoutFrame, so the parts hold their video positions when
            // the first layoutFrame call maps them to the screen through resizeDispPartsFirst.
            loadLayout();
            titleTextBox.Text = string.Join(Environment.NewLine, getTitleStrings());
            layoutFrame();
            // Attached only after the first layoutFrame, so every later size change goes through
            // resizeDispParts.
            partsLayout.Resize += new EventHandler(partsLayout_Resize);
        }

        private void imageFixedCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The current screen scale is passed along with the flag.
            partsLayout.setImageFixed(imageFixedCheckBox.Checked, rate);
        }

        private void titleTextBox_TextChanged(object sender, EventArgs e)
        {
            // getTitleLines always gives at least one line.
            partsLayout.setInformationString(GPSPartsLayout.SP_TITLE, getTitleLines());
            partsLayout.Refresh();
        }

        private void imageButton_Click(object sender, EventArgs e)
        {
            chooseTitleImage();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            writeLayout();
            Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// The video frame, then the parts over it.
        /// </summary>
        private void partsLayout_Paint(object sender, PaintEventArgs e)
        {
            // The frame is the video size times rate, offset by the padding, so for a 1920 by 1080
            // video at rate 0.4 it is 768 by 432.
            e.Graphics.FillRectangle(Brushes.Black, (float)paddX, (float)paddY, (float)(videoWidth * rate), (float)(videoHeight * rate));
            partsLayout.repaintParts(e.Graphics);
        }

        private void partsLayout_Resize(object sender, EventArgs e)
        {
            layoutFrame();
        }

        private void addPartCheckBox(Control parent, int partsKind, string text)
        {
            CheckBox checkBox = new CheckBox();
            // The kind goes into the Tag, and the handler is attached here, so when loadLayout
            // ticks the boxes from the loaded flags, each change also reaches setDispFlg.
            partCheckBoxes[partsKind] = checkBox;
            checkBox.Tag = partsKind;
            checkBox.CheckedChanged += new EventHandler(partCheckBox_CheckedChanged);
            addCheckBox(parent, checkBox, text, false);
        }

        /// <summary>
        /// Shows or hides the part whose kind the check box holds in its Tag.
        /// </summary>
        private void partCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox checkBox = (CheckBox)sender;
            partsLayout.setDispFlg((int)checkBox.Tag, checkBox.Checked);
            partsLayout.Refresh();
        }

        private void addCheckBox(Control parent, CheckBox checkBox, string text, bool isChecked)
        {
            checkBox.Text = text;
            checkBox.AutoSize = true;
            checkBox.Checked = isChecked;
            parent.Controls.Add(checkBox);
        }

        private void addButton(Control parent, string text, EventHandler handler)
        {
            Button button = new Button();
            button.Text = text;
            button.Width = 120;
            button.Click += handler;
            parent.Controls.Add(button);
        }

        private string[] getTitleStrings()
        {
            string[] lines = isMain ? prjData.videoTitleLines : prjData.videoTitleLines2;
            // A side with no stored title lines starts from GPSPartsLayout's default title text.
            return (lines.Length > 0) ? lines : GPSPartsLayout.ST_TITLE;
        }

        private string[] getTitleLines()
        {
            string[] lines = titleTextBox.Lines;
            // An empty text box gives one empty line, never an empty array.
            return (lines.Length > 0) ? lines : new string[] { "" };
        }

        /// <summary>
        /// Scales the video frame to fit the control, centred: the first time the stored video
        /// positions are taken as they are, later the parts move with the frame.
        /// </summary>
        private void layoutFrame()
        {
            // A control with no area, or an unknown video size, leaves the rate, padding and parts
            // as they were.
            if (partsLayout.Width <= 0 || partsLayout.Height <= 0 || videoWidth <= 0 || videoHeight <= 0)
            {
                return;
            }
            // The frame fits the smaller of the two ratios and is centred. For example, a video of
            // 1920 by 1080 in a control of 800 by 500 gives rate min(0.4167, 0.463) = 0.4167,
            // paddX 0 and paddY (500 - 450) / 2 = 25.
            double newRate = Math.Min((double)partsLayout.Width / videoWidth, (double)partsLayout.Height / videoHeight);
            double newPaddX = (partsLayout.Width - videoWidth * newRate) / 2;
            double newPaddY = (partsLayout.Height - videoHeight * newRate) / 2;
            using (Graphics g = partsLayout.CreateGraphics())
            {
                if (!isLaidOut)
                {
                    partsLayout.resizeDispPartsFirst(g, newPaddX, newPaddY, newRate);
                    isLaidOut = true;
                }
                else
                {
                    // The last argument is the new scale over the old one: going from 0.5 to 0.25
                    // passes 0.5. rate still holds the old scale here.
                    partsLayout.resizeDispParts(g, newPaddX, newPaddY, newRate, newRate / rate);
                }
            }
            // Stored only after the resize call, so that call sees the old rate.
            rate = newRate;
            paddX = newPaddX;
            paddY = newPaddY;
        }

        /// <summary>
        /// Loads every part of this side into the control; a part never placed (setting 0) starts
        /// where GPSCreateTemporary puts it by default.
        /// </summary>
        private void loadLayout()
        {
            MeterDefine meterDefine = new MeterDefine();
            SensorDefine sensorDefine = new SensorDefine();
            Image[] meterImages = getSpeedMeterImageArr(isMain ? prjData.speedMeterDesign : prjData.speedMeterDesign2, ref meterDefine);
            Image[] sensorImages = getGSensorMeterImageArr(isMain ? prjData.gSensorDesign : prjData.gSensorDesign2, ref sensorDefine);
            partsLayout.speedMeterImage = meterImages;
            partsLayout.gSensorImage = sensorImages;
            // Slot 0 is null; zoom levels 1 to 3 index the three lap panels.
            Image[] lapImages = { null, Resources.lapPanel1, Resources.lapPanel2, Resources.lapPanel3 };

            // The pixel mode serves as the default zoom level and as the index into the two font
            // tables below.
            int pixelMode = GPSCommon.getPixelMode(videoHeight);
            // The margins are a twentieth of the frame: 96 and 54 for a 1920 by 1080 video.
            int margneLR = videoWidth / 20;
            int margneUD = videoHeight / 20;
            float[] defaultFont = { 0, 18, 26, 32 };
            float[] distanceFont = { 0, 13, 20, 28 };

            // The stored zoom is used only for a placed part (setting 1) with a zoom from 1 to 3;
            // otherwise the pixel mode is used.
            int speedZoom = getZoom(isMain ? prjData.rectSpeedMeterImageSetting : prjData.rectSpeedMeterImageSetting2, isMain ? prjData.speedMeterZoom : prjData.speedMeterZoom2, pixelMode);
            // By default the speed meter sits at the bottom left inside the margins, at the size
            // of its image for the chosen zoom: with a 1080-high video and a 200-high image, Y =
            // 1080 - 200 - 54 = 826.
            RectangleF speedRect = getRect(isMain ? prjData.rectSpeedMeterImageSetting : prjData.rectSpeedMeterImageSetting2, isMain ? prjData.rectSpeedMeterImage : prjData.rectSpeedMeterImage2,
                new RectangleF(margneLR, videoHeight - meterImages[speedZoom].Height - margneUD, meterImages[speedZoom].Width, meterImages[speedZoom].Height));
            loadImagePart(GPSPartsLayout.SP_SPEEDMETER, speedZoom, speedRect, isMain ? prjData.rectSpeedMeterImageSetting : prjData.rectSpeedMeterImageSetting2, isMain ? prjData.rectSpeedMeterImageDispFlg : prjData.rectSpeedMeterImageDispFlg2);

            int sensorZoom = getZoom(isMain ? prjData.rectGSensorImageSetting : prjData.rectGSensorImageSetting2, isMain ? prjData.gSensorZoom : prjData.gSensorZoom2, pixelMode);
            // By default the G-sensor sits just right of the speed meter's X plus the meter's
            // width, bottom-aligned by its own height.
            RectangleF sensorRect = getRect(isMain ? prjData.rectGSensorImageSetting : prjData.rectGSensorImageSetting2, isMain ? prjData.rectGSensorImage : prjData.rectGSensorImage2,
                new RectangleF(speedRect.X + meterImages[speedZoom].Width, videoHeight - sensorImages[sensorZoom].Height - margneUD, sensorImages[sensorZoom].Width, sensorImages[sensorZoom].Height));
            loadImagePart(GPSPartsLayout.SP_GSENSOR, sensorZoom, sensorRect, isMain ? prjData.rectGSensorImageSetting : prjData.rectGSensorImageSetting2, isMain ? prjData.rectGSensorImageDispFlg : prjData.rectGSensorImageDispFlg2);

            int lapZoom = getZoom(isMain ? prjData.rectLapTimeImageSetting : prjData.rectLapTimeImageSetting2, isMain ? prjData.lapTimeZoom : prjData.lapTimeZoom2, pixelMode);
            // By default the lap time panel sits at the top right, 5 pixels below the top margin.
            RectangleF lapRect = getRect(isMain ? prjData.rectLapTimeImageSetting : prjData.rectLapTimeImageSetting2, isMain ? prjData.rectLapTimeImage : prjData.rectLapTimeImage2,
                new RectangleF(videoWidth - lapImages[lapZoom].Width - margneLR, margneUD + 5, lapImages[lapZoom].Width, lapImages[lapZoom].Height));
            loadImagePart(GPSPartsLayout.SP_LAPTIME, lapZoom, lapRect, isMain ? prjData.rectLapTimeImageSetting : prjData.rectLapTimeImageSetting2, isMain ? prjData.rectLapTimeImageDispFlg : prjData.rectLapTimeImageDispFlg2);

            int courseSetting = isMain ? prjData.rectCourseDiagramImageSetting : prjData.rectCourseDiagramImageSetting2;
            partsLayout.setRectInfo(GPSPartsLayout.SP_COURSEDIAGRAM, getRect(courseSetting, isMain ? prjData.rectCourseDiagramImage : prjData.rectCourseDiagramImage2,
                new RectangleF(margneLR, margneUD, Resources.courseDiagram.Width, Resources.courseDiagram.Height)), courseSetting, isMain ? prjData.rectCourseDiagramImageDispFlg : prjData.rectCourseDiagramImageDispFlg2);

            // By default the sub camera frame is the video size over 3.5: 548 by 308 for 1920 by
            // 1080.
            int subWidth = (int)(videoWidth / 3.5);
            int subSetting = isMain ? prjData.rectSubCameraImageSetting : prjData.rectSubCameraImageSetting2;
            partsLayout.setRectInfo(GPSPartsLayout.SP_SUBCAMERA, getRect(subSetting, isMain ? prjData.rectSubCameraImage : prjData.rectSubCameraImage2,
                new RectangleF(videoWidth - subWidth - (margneLR - 4), margneUD + 5, subWidth, (int)(videoHeight / 3.5))), subSetting, isMain ? prjData.rectSubCameraImageDispFlg : prjData.rectSubCameraImageDispFlg2);

            int graphSetting = isMain ? prjData.rectGraphSetting : prjData.rectGraphSetting2;
            // By default the graph starts half the video width left of the lap panel, is half the
            // width less one margin wide, and a fifth of the height tall.
            partsLayout.setRectInfo(GPSPartsLayout.SP_GRAPH, getRect(graphSetting, isMain ? prjData.rectGraph : prjData.rectGraph2,
                new RectangleF(lapRect.X - videoWidth / 2, margneUD, videoWidth / 2 - margneLR, videoHeight / 5)), graphSetting, isMain ? prjData.rectGraphDispFlg : prjData.rectGraphDispFlg2);

            Image titleImage = null;
            if (imagePath != null && imagePath.Length > 0)
            {
                titleImage = new Bitmap(imagePath);
            }
            RectangleF imageRect = isMain ? prjData.rectImage : prjData.rectImage2;
            // A stored rectangle of zero width takes the image's own size at the stored position.
            if (imageRect.Width == 0 && titleImage != null)
            {
                imageRect = new RectangleF(imageRect.X, imageRect.Y, titleImage.Width, titleImage.Height);
            }
            // The image part is always passed as setting 1, and it is shown only when an image was
            // loaded.
            partsLayout.setRectInfo(GPSPartsLayout.SP_IMAGE, imageRect, 1, titleImage != null, prjData.isFixedSizeImage, titleImage);

            float fontSize = defaultFont[pixelMode];
            // The G-sensor's right edge anchors the default corner speed and sector time
            // positions.
            float sensorEndX = sensorRect.X + sensorRect.Width;
            // By default the title sits fourteen font sizes left of the right margin, one font
            // size below the lap panel.
            loadTextPart(GPSPartsLayout.SP_TITLE, isMain ? prjData.posTitleSetting : prjData.posTitleSetting2, isMain ? prjData.posTitle : prjData.posTitle2,
                new PointF(videoWidth - fontSize * 14 - margneLR, margneUD + lapRect.Height + fontSize), isMain ? prjData.posTitleDispFlg : prjData.posTitleDispFlg2,
                isMain ? prjData.fontSizeTitle : prjData.fontSizeTitle2, fontSize, getTitleStrings());
            loadTextPart(GPSPartsLayout.SP_CORNERSPEED, isMain ? prjData.posCornerSpeedSetting : prjData.posCornerSpeedSetting2, isMain ? prjData.posCornerSpeed : prjData.posCornerSpeed2,
                new PointF(sensorEndX + fontSize * 2, videoHeight - margneUD - fontSize * 4), isMain ? prjData.posCornerSpeedDispFlg : prjData.posCornerSpeedDispFlg2,
                isMain ? prjData.fontSizeCornerSpeed : prjData.fontSizeCornerSpeed2, fontSize, GPSPartsLayout.ST_CORNERSPEED);
            loadTextPart(GPSPartsLayout.SP_SECTORTIME, isMain ? prjData.posSectorTimeSetting : prjData.posSectorTimeSetting2, isMain ? prjData.posSectorTime : prjData.posSectorTime2,
                new PointF(sensorEndX + fontSize, sensorRect.Y - fontSize), isMain ? prjData.posSectorTimeDispFlg : prjData.posSectorTimeDispFlg2,
                isMain ? prjData.fontSizeSectorTime : prjData.fontSizeSectorTime2, fontSize, GPSPartsLayout.ST_SECTORTIME);
            RectangleF distanceRect = isMain ? prjData.rectDistanceImage : prjData.rectDistanceImage2;
            int distanceSetting = isMain ? prjData.rectDistanceImageSetting : prjData.rectDistanceImageSetting2;
            // The distance part's position is the stored rectangle's location, and its font size
            // is 0.6 of the stored height cut to a whole number: a height of 40 gives 24.
            loadTextPart(GPSPartsLayout.SP_DISTANCE, distanceSetting, distanceRect.Location,
                new PointF(videoWidth / 2 - margneLR - lapImages[lapZoom].Width, videoHeight / 5 + margneUD + distanceFont[pixelMode]),
                isMain ? prjData.rectDistanceImageDispFlg : prjData.rectDistanceImageDispFlg2, (int)(distanceRect.Height * 0.6), distanceFont[pixelMode], GPSPartsLayout.ST_DISTANCE);

            // Kind 0 is skipped, and a kind without a box is passed over; each tick set here
            // raises partCheckBox_CheckedChanged.
            for (int i = 1; i < GPSPartsLayout.SP_COUNT; i++)
            {
                if (partCheckBoxes[i] != null)
                {
                    partCheckBoxes[i].Checked = partsLayout.getPartsDispFlag(i);
                }
            }
        }

        private static int getZoom(int setting, int zoom, int pixelMode)
        {
            // Setting 1 with zoom 2 gives 2; setting 0, or a zoom of 5, gives the pixel mode.
            return (setting == 1 && zoom >= 1 && zoom <= 3) ? zoom : pixelMode;
        }

        private static RectangleF getRect(int setting, RectangleF placed, RectangleF byDefault)
        {
            // Setting 1 marks a part the user placed; any other setting takes the default
            // rectangle.
            return (setting == 1) ? placed : byDefault;
        }

        private void loadImagePart(int partsKind, int zoom, RectangleF rect, int setting, bool dispFlg)
        {
            // The zoom and image are set before the rectangle.
            partsLayout.setZoomInfo(partsKind, zoom);
            partsLayout.setImgInfo(partsKind, zoom);
            partsLayout.setRectInfo(partsKind, rect, setting, dispFlg);
        }

        private void loadTextPart(int partsKind, int setting, PointF placed, PointF byDefault, bool dispFlg, float placedFontSize, float defaultFontSize, string[] text)
        {
            bool isPlaced = (setting == 1);
            // A placed part keeps its stored font size; otherwise the table size for the pixel
            // mode is used.
            partsLayout.setInformationString(partsKind, isPlaced ? placed : byDefault, setting, dispFlg, isPlaced ? placedFontSize : defaultFontSize, text);
        }

        private void chooseTitleImage()
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                // Starts in the remembered image folder, and stores the chosen file's folder for
                // the next time.
                dialog.InitialDirectory = GPSPath.getDataFolder(GPSPath.REG_FOLDER_IMAGE);
                dialog.Filter = Resources.GPS_FileFilter_IMAGE;
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                GPSPath.setDataFolder(GPSPath.REG_FOLDER_IMAGE, System.IO.Path.GetDirectoryName(dialog.FileName));
                setTitleImage(dialog.FileName);
            }
        }

        /// <summary>
        /// Shows the image as the title image, at its own size at the top left of the frame.
        /// </summary>
        public void setTitleImage(string path)
        {
            imagePath = path;
            Image image = new Bitmap(path);
            // The rectangle is in screen pixels: the frame's top-left corner is at the padding,
            // and the size is scaled, so a 300 by 100 image at rate 0.5 is 150 by 50.
            partsLayout.setRectInfo(GPSPartsLayout.SP_IMAGE, new RectangleF((float)paddX, (float)paddY, (float)(image.Width * rate), (float)(image.Height * rate)), 1, true, imageFixedCheckBox.Checked, image);
            // Ticking the box raises its handler, which sets the image part's shown flag.
            partCheckBoxes[GPSPartsLayout.SP_IMAGE].Checked = true;
            partsLayout.Refresh();
        }

        /// <summary>
        /// Writes every part back into this side's fields, as placed by the user (setting 1).
        /// </summary>
        public void writeLayout()
        {
            // The rate and padding map the screen rectangles back to video pixels.
            float r = (float)rate;
            float px = (float)paddX;
            float py = (float)paddY;
            // These are read before the side is chosen because both sides store them the same way.
            RectangleF title = partsLayout.getPartsRectangle(GPSPartsLayout.SP_TITLE, r, px, py);
            RectangleF corner = partsLayout.getPartsRectangle(GPSPartsLayout.SP_CORNERSPEED, r, px, py);
            RectangleF sector = partsLayout.getPartsRectangle(GPSPartsLayout.SP_SECTORTIME, r, px, py);
            // The overlay and loadLayout take the distance font as 0.6 of the saved height, cut to
            // whole points, so the height is saved from the font size, half a point up.
            RectangleF distance = partsLayout.getPartsRectangle(GPSPartsLayout.SP_DISTANCE, r, px, py);
            // For a font of 24, (24 + 0.5) / 0.6 is about 40.83; read back as 40.83 × 0.6, about
            // 24.5, it is cut to 24 again, where a stored 40 could come back as just under 24 and
            // be cut to 23.
            distance.Height = (partsLayout.getPartsFontSize(GPSPartsLayout.SP_DISTANCE, r) + 0.5f) / 0.6f;
            if (isMain)
            {
                prjData.rectCourseDiagramImage = partsLayout.getPartsRectangle(GPSPartsLayout.SP_COURSEDIAGRAM, r, px, py);
                prjData.rectCourseDiagramImageSetting = 1;
                prjData.rectCourseDiagramImageDispFlg = partsLayout.getPartsDispFlag(GPSPartsLayout.SP_COURSEDIAGRAM);
                prjData.rectSpeedMeterImage = partsLayout.getPartsRectangle(GPSPartsLayout.SP_SPEEDMETER, r, px, py);
                prjData.rectSpeedMeterImageSetting = 1;
                prjData.rectSpeedMeterImageDispFlg = partsLayout.getPartsDispFlag(GPSPartsLayout.SP_SPEEDMETER);
                prjData.speedMeterZoom = partsLayout.getPartsZoom(GPSPartsLayout.SP_SPEEDMETER);
                prjData.rectGSensorImage = partsLayout.getPartsRectangle(GPSPartsLayout.SP_GSENSOR, r, px, py);
                prjData.rectGSensorImageSetting = 1;
                prjData.rectGSensorImageDispFlg = partsLayout.getPartsDispFlag(GPSPartsLayout.SP_GSENSOR);
                prjData.gSensorZoom = partsLayout.getPartsZoom(GPSPartsLayout.SP_GSENSOR);
                prjData.rectLapTimeImage = partsLayout.getPartsRectangle(GPSPartsLayout.SP_LAPTIME, r, px, py);
                prjData.rectLapTimeImageSetting = 1;
                prjData.rectLapTimeImageDispFlg = partsLayout.getPartsDispFlag(GPSPartsLayout.SP_LAPTIME);
                prjData.lapTimeZoom = partsLayout.getPartsZoom(GPSPartsLayout.SP_LAPTIME);
                prjData.rectDistanceImage = distance;
                prjData.rectDistanceImageSetting = 1;
                prjData.rectDistanceImageDispFlg = partsLayout.getPartsDispFlag(GPSPartsLayout.SP_DISTANCE);
                prjData.rectGraph = partsLayout.getPartsRectangle(GPSPartsLayout.SP_GRAPH, r, px, py);
                prjData.rectGraphSetting = 1;
                prjData.rectGraphDispFlg = partsLayout.getPartsDispFlag(GPSPartsLayout.SP_GRAPH);
                prjData.rectSubCameraImage = partsLayout.getPartsRectangle(GPSPartsLayout.SP_SUBCAMERA, r, px, py);
                prjData.rectSubCameraImageSetting = 1;
                prjData.rectSubCameraImageDispFlg = partsLayout.getPartsDispFlag(GPSPartsLayout.SP_SUBCAMERA);
                prjData.rectSubCameraImageMirrorDispFlg = mirrorCheckBox.Checked;
                prjData.rectSubCameraImageChangeMainFlg = changeMainCheckBox.Checked;
                prjData.rectImage = partsLayout.getPartsRectangle(GPSPartsLayout.SP_IMAGE, r, px, py);
                // The image path is kept only while the image part is shown; otherwise it is
                // stored as empty.
                prjData.imagePath = partsLayout.getPartsDispFlag(GPSPartsLayout.SP_IMAGE) ? imagePath : "";
                prjData.posTitle = title.Location;
                prjData.posTitleSetting = 1;
                prjData.posTitleDispFlg = partsLayout.getPartsDispFlag(GPSPartsLayout.SP_TITLE);
                prjData.fontSizeTitle = partsLayout.getPartsFontSize(GPSPartsLayout.SP_TITLE, r);
                // The title lines come from the text box, with at least one line.
                prjData.videoTitleLines = getTitleLines();
                prjData.posCornerSpeed = corner.Location;
                prjData.posCornerSpeedSetting = 1;
                prjData.posCornerSpeedDispFlg = partsLayout.getPartsDispFlag(GPSPartsLayout.SP_CORNERSPEED);
                prjData.fontSizeCornerSpeed = partsLayout.getPartsFontSize(GPSPartsLayout.SP_CORNERSPEED, r);
                prjData.posSectorTime = sector.Location;
                prjData.posSectorTimeSetting = 1;
                prjData.posSectorTimeDispFlg = partsLayout.getPartsDispFlag(GPSPartsLayout.SP_SECTORTIME);
                prjData.fontSizeSectorTime = partsLayout.getPartsFontSize(GPSPartsLayout.SP_SECTORTIME, r);
            }
            else
            {
                prjData.rectCourseDiagramImage2 = partsLayout.getPartsRectangle(GPSPartsLayout.SP_COURSEDIAGRAM, r, px, py);
                prjData.rectCourseDiagramImageSetting2 = 1;
                prjData.rectCourseDiagramImageDispFlg2 = partsLayout.getPartsDispFlag(GPSPartsLayout.SP_COURSEDIAGRAM);
                prjData.rectSpeedMeterImage2 = partsLayout.getPartsRectangle(GPSPartsLayout.SP_SPEEDMETER, r, px, py);
                prjData.rectSpeedMeterImageSetting2 = 1;
                prjData.rectSpeedMeterImageDispFlg2 = partsLayout.getPartsDispFlag(GPSPartsLayout.SP_SPEEDMETER);
                prjData.speedMeterZoom2 = partsLayout.getPartsZoom(GPSPartsLayout.SP_SPEEDMETER);
                prjData.rectGSensorImage2 = partsLayout.getPartsRectangle(GPSPartsLayout.SP_GSENSOR, r, px, py);
                prjData.rectGSensorImageSetting2 = 1;
                prjData.rectGSensorImageDispFlg2 = partsLayout.getPartsDispFlag(GPSPartsLayout.SP_GSENSOR);
                prjData.gSensorZoom2 = partsLayout.getPartsZoom(GPSPartsLayout.SP_GSENSOR);
                prjData.rectLapTimeImage2 = partsLayout.getPartsRectangle(GPSPartsLayout.SP_LAPTIME, r, px, py);
                prjData.rectLapTimeImageSetting2 = 1;
                prjData.rectLapTimeImageDispFlg2 = partsLayout.getPartsDispFlag(GPSPartsLayout.SP_LAPTIME);
                prjData.lapTimeZoom2 = partsLayout.getPartsZoom(GPSPartsLayout.SP_LAPTIME);
                prjData.rectDistanceImage2 = distance;
                prjData.rectDistanceImageSetting2 = 1;
                prjData.rectDistanceImageDispFlg2 = partsLayout.getPartsDispFlag(GPSPartsLayout.SP_DISTANCE);
                prjData.rectGraph2 = partsLayout.getPartsRectangle(GPSPartsLayout.SP_GRAPH, r, px, py);
                prjData.rectGraphSetting2 = 1;
                prjData.rectGraphDispFlg2 = partsLayout.getPartsDispFlag(GPSPartsLayout.SP_GRAPH);
                prjData.rectSubCameraImage2 = partsLayout.getPartsRectangle(GPSPartsLayout.SP_SUBCAMERA, r, px, py);
                prjData.rectSubCameraImageSetting2 = 1;
                prjData.rectSubCameraImageDispFlg2 = partsLayout.getPartsDispFlag(GPSPartsLayout.SP_SUBCAMERA);
                prjData.rectSubCameraImageMirrorDispFlg2 = mirrorCheckBox.Checked;
                prjData.rectSubCameraImageChangeMainFlg2 = changeMainCheckBox.Checked;
                prjData.rectImage2 = partsLayout.getPartsRectangle(GPSPartsLayout.SP_IMAGE, r, px, py);
                prjData.imagePath2 = partsLayout.getPartsDispFlag(GPSPartsLayout.SP_IMAGE) ? imagePath : "";
                prjData.posTitle2 = title.Location;
                prjData.posTitleSetting2 = 1;
                prjData.posTitleDispFlg2 = partsLayout.getPartsDispFlag(GPSPartsLayout.SP_TITLE);
                prjData.fontSizeTitle2 = partsLayout.getPartsFontSize(GPSPartsLayout.SP_TITLE, r);
                prjData.videoTitleLines2 = getTitleLines();
                prjData.posCornerSpeed2 = corner.Location;
                prjData.posCornerSpeedSetting2 = 1;
                prjData.posCornerSpeedDispFlg2 = partsLayout.getPartsDispFlag(GPSPartsLayout.SP_CORNERSPEED);
                prjData.fontSizeCornerSpeed2 = partsLayout.getPartsFontSize(GPSPartsLayout.SP_CORNERSPEED, r);
                prjData.posSectorTime2 = sector.Location;
                prjData.posSectorTimeSetting2 = 1;
                prjData.posSectorTimeDispFlg2 = partsLayout.getPartsDispFlag(GPSPartsLayout.SP_SECTORTIME);
                prjData.fontSizeSectorTime2 = partsLayout.getPartsFontSize(GPSPartsLayout.SP_SECTORTIME, r);
            }
            // One flag for both sides.
            prjData.isFixedSizeImage = imageFixedCheckBox.Checked;
        }

        /// <summary>
        /// The speed meter images of a design, slot 0 (the shown one, level 1) and the zoom
        /// levels 1 to 3, and how its needle is drawn on each. Design 0 is the only design.
        /// </summary>
        public static Image[] getSpeedMeterImageArr(int design, ref MeterDefine meterDefine)
        {
            // Slot 0 and zoom level 1 use the same image.
            Image[] images = { Resources.speedMeter1_1, Resources.speedMeter1_1, Resources.speedMeter1_2, Resources.speedMeter1_3 };
            meterDefine.lineColor = new int[] { 255, 0, 0 };
            for (int i = 0; i < 3; i++)
            {
                // Each level's needle is derived from its image size: a width of 200 gives a long
                // length of 80, a short length of 20, a line size of 4 and a centre X of 100.
                int size = images[i + 1].Width;
                meterDefine.lineLongLength[i] = size * 2 / 5;
                meterDefine.lineShortLength[i] = size / 10;
                meterDefine.lineSize[i] = size / 60 + 1;
                meterDefine.startAngle[i] = 135;
                // The needle sweeps from 135 to 405 degrees, 270 degrees in all, for speeds up to
                // 300.
                meterDefine.topSpeedAngle[i] = 405;
                meterDefine.topSpeed[i] = 300;
                meterDefine.lineCenterPosX[i] = size / 2;
                meterDefine.lineCenterPosY[i] = images[i + 1].Height / 2;
                // The text sits at 7/20 of the width and 13/20 of the height: 70 and 130 for a 200
                // by 200 image.
                meterDefine.meterCharPosX[i] = size * 7 / 20;
                meterDefine.meterCharPosY[i] = images[i + 1].Height * 13 / 20;
            }
            return images;
        }

        /// <summary>
        /// The G-sensor images of a design, slot 0 and the zoom levels 1 to 3, and where its
        /// point is drawn on each (a 2 G scale). Design 0 is the only design.
        /// </summary>
        public static Image[] getGSensorMeterImageArr(int design, ref SensorDefine sensorDefine)
        {
            Image[] images = { Resources.gSensor1_1, Resources.gSensor1_1, Resources.gSensor1_2, Resources.gSensor1_3 };
            for (int i = 0; i < 3; i++)
            {
                // For an image width of 150, the length is 60 and the centre X is 75.
                sensorDefine.sensorLength[i] = images[i + 1].Width * 2 / 5;
                sensorDefine.sensorCenterPosX[i] = images[i + 1].Width / 2;
                sensorDefine.sensorCenterPosY[i] = images[i + 1].Height / 2;
                sensorDefine.sensorMode[i] = 2;
            }
            return images;
        }
    }
}
