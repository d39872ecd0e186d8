/*
 * Tests for the layout form that places overlay parts over a video frame. Mouse input goes through
 * the protected handlers of the form's partsLayout control by way of Reach. getPartsRectangle
 * gives positions in video pixels, which are mapped to the screen with the form's rate and
 * padding. writeLayout copies the layout into ProjectData, and the tests then check the side-1
 * fields or the side-2 fields that end in 2.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using GPSLoggerVideoLink3.Common;
using GPSLoggerVideoLink3.Controls;
using GPSLoggerVideoLink3.Data;
using GPSLoggerVideoLink3.Properties;
using GPSLoggerVideoLink3.Window;
using Xunit;

namespace GPSLoggerVideoLink3.Tests
{
    public class LayoutTests
    {
        private static MouseEventArgs mouse(MouseButtons button, PointF point)
        {
            // The click count is 0 for a plain move and 1 while a button is held; the wheel delta
            // is 0.
            return new MouseEventArgs(button, button == MouseButtons.None ? 0 : 1, (int)point.X, (int)point.Y, 0);
        }

        /// <summary>
        /// Drags with the left button from one point of the layout control to another.
        /// </summary>
        private static void drag(GPSLayoutControlForm form, PointF from, PointF to)
        {
            object layout = form.partsLayout;
            // A move without a button first puts the pointer on the start point before the press.
            // The midway move adds one step of dragging before the end point.
            Reach.call(layout, "OnMouseMove", mouse(MouseButtons.None, from));
            Reach.call(layout, "OnMouseDown", mouse(MouseButtons.Left, from));
            Reach.call(layout, "OnMouseMove", mouse(MouseButtons.Left, new PointF((from.X + to.X) / 2, (from.Y + to.Y) / 2)));
            Reach.call(layout, "OnMouseMove", mouse(MouseButtons.Left, to));
            Reach.call(layout, "OnMouseUp", mouse(MouseButtons.Left, to));
        }

        /// <summary>
        /// Where a part is on screen, from the video position the control gives back.
        /// </summary>
        private static RectangleF onScreen(GPSLayoutControlForm form, int partsKind)
        {
            RectangleF rect = form.partsLayout.getPartsRectangle(partsKind, (float)form.rate, (float)form.paddX, (float)form.paddY);
            // Video to screen: multiply each value by rate, then add the padding to the position.
            return new RectangleF((float)(rect.X * form.rate + form.paddX), (float)(rect.Y * form.rate + form.paddY), (float)(rect.Width * form.rate), (float)(rect.Height * form.rate));
        }

        [Fact]
        public void layout_movedPartComesBackAfterOkAndNotAfterCancel()
        {
            string folder = TrackMaker.newFolder();
            MainWindow window = TrackMaker.splitWindow(folder, false);
            // The layout will not open without video 1. It returns null and names the missing
            // video.
            Assert.Null(window.openLayout(true));
            Assert.Equal(Resources.GPS_ErrorMsg_Check_NoVideo1, window.statusLabel.Text);
            // openVideo reads the frame size and frame rate that the layout needs.
            Assert.True(window.openVideo(TrackMaker.makeVideo(folder, "video1.mp4", 640, 360), window.prjData.videoInfo1));
            Assert.Equal(640, window.prjData.videoInfo1.videoImageSourceWidth);
            Assert.Equal(30, window.prjData.videoInfo1.videoEncodedFrameRate);

            GPSLayoutControlForm form = window.openLayout(true);
            RectangleF course = onScreen(form, GPSPartsLayout.SP_COURSEDIAGRAM);
            PointF centre = new PointF(course.X + course.Width / 2, course.Y + course.Height / 2);
            drag(form, centre, new PointF(centre.X + 50, centre.Y + 20));
            // Closing without writeLayout acts as Cancel, so the course diagram's setting flag
            // stays 0.
            form.Close();
            Assert.Equal(0, window.prjData.rectCourseDiagramImageSetting);

            form = window.openLayout(true);
            drag(form, centre, new PointF(centre.X + 50, centre.Y + 20));
            // writeLayout is the OK path. It stores the moved rectangle and sets the flag to 1.
            form.writeLayout();
            form.Close();

            Assert.Equal(1, window.prjData.rectCourseDiagramImageSetting);
            // The default place is the top left margin of the frame (32, 18).
            Assert.Equal(32 + 50 / form.rate, window.prjData.rectCourseDiagramImage.X, 0);
            Assert.Equal(18 + 20 / form.rate, window.prjData.rectCourseDiagramImage.Y, 0);
            window.Close();
        }

        private static ProjectData projectWithVideo(int width, int height)
        {
            ProjectData prj = new ProjectData();
            foreach (VideoInfo video in new[] { prj.videoInfo1, prj.videoInfo2 })
            {
                video.videoFilePath = "video.mp4";
                video.videoImageSourceWidth = width;
                video.videoImageSourceHeight = height;
                video.videoEncodedFrameRate = 30;
            }
            return prj;
        }

        [Fact]
        public void layout_meterResizedToTheNextZoomLevelIsWrittenBack()
        {
            // 576 lines: pixel mode 1, the meter at its smallest size, clear of the course.
            ProjectData prj = projectWithVideo(1024, 576);
            GPSLayoutControlForm form = new GPSLayoutControlForm(prj, true);
            form.Show();
            Assert.Equal(1, form.partsLayout.getPartsZoom(GPSPartsLayout.SP_SPEEDMETER));
            RectangleF meter = onScreen(form, GPSPartsLayout.SP_SPEEDMETER);

            // This grabs the meter 2 px inside its top-right corner and drags out by half its size
            // each way. That is one zoom step, from 1 to 2, and it is written back as a width of
            // 240.
            drag(form, new PointF(meter.Right - 2, meter.Top + 2), new PointF(meter.Right + meter.Width / 2, meter.Top - meter.Height / 2));
            form.writeLayout();

            Assert.Equal(2, prj.speedMeterZoom);
            Assert.Equal(1, prj.rectSpeedMeterImageSetting);
            Assert.Equal(240, prj.rectSpeedMeterImage.Width, 0);
            form.Close();
        }

        [Fact]
        public void layout_unplacedPartsStartWhereTheOverlayPutsThemByDefault()
        {
            ProjectData prj = projectWithVideo(1280, 720);
            GPSLayoutControlForm form = new GPSLayoutControlForm(prj, true);
            form.Show();
            // The text parts take their size when painted.
            Application.DoEvents();
            form.writeLayout();

            // 720 lines are pixel mode 2: the 240 square meter at the bottom left margin, the
            // 180 square G-sensor right of it, the 300 x 150 lap panel at the top right.
            Assert.Equal(new RectangleF(64, 720 - 240 - 36, 240, 240), round(prj.rectSpeedMeterImage));
            Assert.Equal(new RectangleF(64 + 240, 720 - 180 - 36, 180, 180), round(prj.rectGSensorImage));
            Assert.Equal(new RectangleF(1280 - 300 - 64, 36 + 5, 300, 150), round(prj.rectLapTimeImage));
            Assert.Equal(2, prj.speedMeterZoom);
            // Worked through: x is 64 + 240 + 180 + 52 = 536, and y is 720 - 36 - 104 = 580.
            Assert.Equal(new PointF(64 + 240 + 180 + 26 * 2, 720 - 36 - 26 * 4), new PointF((float)Math.Round(prj.posCornerSpeed.X), (float)Math.Round(prj.posCornerSpeed.Y)));
            form.Close();

            // Opened again and closed with OK unchanged, the distance part keeps its 20 pt font.
            RectangleF distance = prj.rectDistanceImage;
            // The distance rectangle was saved before reopening. Reading back 20 pt and pressing
            // OK unchanged must write the same rectangle exactly.
            form = new GPSLayoutControlForm(prj, true);
            form.Show();
            Application.DoEvents();
            Assert.Equal(20, form.partsLayout.getPartsFontSize(GPSPartsLayout.SP_DISTANCE, (float)form.rate), 3);
            form.writeLayout();
            Assert.Equal(distance, prj.rectDistanceImage);
            form.Close();
        }

        private static RectangleF round(RectangleF rect)
        {
            // Each value is rounded, so float results can be compared with whole-pixel
            // expectations.
            return new RectangleF((float)Math.Round(rect.X), (float)Math.Round(rect.Y), (float)Math.Round(rect.Width), (float)Math.Round(rect.Height));
        }

        [Fact]
        public void layout_sideTwoWritesOnlyTheTwinFieldsAndHidesUntickedParts()
        {
            ProjectData prj = projectWithVideo(640, 360);
            // false opens the form for side 2.
            GPSLayoutControlForm form = new GPSLayoutControlForm(prj, false);
            form.Show();
            form.partCheckBoxes[GPSPartsLayout.SP_GSENSOR].Checked = false;
            form.mirrorCheckBox.Checked = true;
            form.changeMainCheckBox.Checked = true;
            // The title is split at CRLF into one entry per line.
            form.titleTextBox.Text = "Race 1\r\nDriver A";
            form.writeLayout();

            // The unticked part stays placed, with setting 1, but is hidden. The side-1 fields
            // keep their defaults: shown, not placed, and no title lines.
            Assert.False(prj.rectGSensorImageDispFlg2);
            Assert.Equal(1, prj.rectGSensorImageSetting2);
            Assert.True(prj.rectSubCameraImageMirrorDispFlg2);
            Assert.True(prj.rectSubCameraImageChangeMainFlg2);
            Assert.Equal(new[] { "Race 1", "Driver A" }, prj.videoTitleLines2);
            Assert.True(prj.rectGSensorImageDispFlg);
            Assert.Equal(0, prj.rectGSensorImageSetting);
            Assert.False(prj.rectSubCameraImageChangeMainFlg);
            Assert.Empty(prj.videoTitleLines);
            form.Close();
        }
    }
}
