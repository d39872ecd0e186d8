/*
 * Prepares the overlay data for one side (main or sub) of a GPS-linked video export and writes the
 * AviSynth scripts that combine that overlay with the video. outputTemporaryFile reads the
 * per-side settings from the shared ProjectData and fills a GPSTemporaryImageFile with display
 * flags, positions, images, fonts and lap ranges. It saves that object as a .tmp file and then
 * calls createAVSfile. createAVSfile writes a main .avs plus one or two helper .avs clips that
 * trim the source videos, may overlay a sub camera, and add Subtitle lines built by
 * analyzeCornerSpeed and analyzeSectorTime. Corner-speed results reach those subtitles through the
 * resultList field, so they exist only after outputTemporaryFile has saved the overlay.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Globalization;
using System.IO;
using System.Text;
using GPSLoggerVideoLink3.Data;
using GPSLoggerVideoLink3.Common;
using GPSLoggerVideoLink3.Properties;

namespace GPSLoggerVideoLink3.Controls
{
	/// <summary>
	/// Keeps the constructor inputs for outputTemporaryFile and its helpers; of the Control
	/// machinery it uses only the designer components container, which Dispose releases.
	/// </summary>
	public class GPSCreateTemporary : System.Windows.Forms.Control
	{
		/// <summary>
		/// Per-lap distances taken from the first two rows of the constructor's lapLengthList; they
		/// are handed to the overlay only when the main side is built.
		/// </summary>
		private float[] lapDistanceList1 = new float[0];
		private float[] lapDistanceList2 = new float[0];
		/// <summary>
		/// Corner-speed rows taken from the overlay after it is saved. analyzeCornerSpeed reads
		/// element 0 as top speed, element 1 as bottom speed and element 2 as the frame where the
		/// subtitle starts. The list is empty until outputTemporaryFile has run.
		/// </summary>
		private ArrayList resultList = new ArrayList();
		/// <summary>
		/// Scale applied to title, corner-speed and sector-time font sizes before they are written
		/// into Subtitle calls; for example, 20 becomes 26.
		/// </summary>
		private const float FONTSIZE_COEFFICIENT = 1.3f;

		public ProjectData prjData;
		private ArrayList meterList;
		private ArrayList sensorList;
		/// <summary>
		/// Passed to the overlay only on the main side, together with maxSpeed.
		/// </summary>
		private float maxLapLength;
		private float maxSpeed;
		/// <summary>
		/// Row index into the sector data list; analyzeSectorTime compares every sector against
		/// this row.
		/// </summary>
		private int bestLap;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// lapLengthList must hold at least two arrays. Arrays and lists are reference types, so
		/// they are stored as given and later changes by the caller are seen here.
		/// </summary>
		public GPSCreateTemporary(ProjectData prj, ArrayList meter, ArrayList sensor, int bestLap, float maxLapLength, float maxSpeed, float[][] lapLengthList)
		{
			// この呼び出しはデザイナ用で必要です。
			InitializeComponent();

			this.prjData = prj;
			this.meterList = meter;
			this.sensorList = sensor;
			this.bestLap = bestLap;
			this.maxLapLength = maxLapLength;
			this.maxSpeed = maxSpeed;
			this.lapDistanceList1 = lapLengthList[0];
			this.lapDistanceList2 = lapLengthList[1];
		}
		
		/// <summary>
		/// Builds and saves the overlay description for one side, writes its AviSynth scripts and
		/// returns the path of "linkinfo_main.avs" or "linkinfo_sub.avs" under the temporary
		/// directory. Progress goes to sender at 3, 5, 7, 10, 13 and 100. If the base lap time
		/// cannot be parsed, it returns an empty string before anything is saved or written.
		/// </summary>
		public string outputTemporaryFile(BackgroundWorker sender, bool isMain)
		{
			GPSTemporaryImageFile img = new GPSTemporaryImageFile();
			img.isDispCourse = true;
			img.isDispLapTime = true;

			// Both offsets start from the same superimpose timing for this side; further down each
			// one is clamped separately against its own video's current position.
			double offsetTime = isMain ? prjData.superimposeTiming : prjData.superimposeTiming2;
			double offsetTimeSub = isMain ? prjData.superimposeTiming : prjData.superimposeTiming2;
			// Seconds added after the end lap; they become part of endFrame below.
			int afterTiming = isMain ? prjData.superimposeAfterTiming : prjData.superimposeAfterTiming2;
			img.lapDataList1 = prjData.lapDataList;
			img.lapDataList2 = prjData.lapDataList2;

			if( isMain )
			{
				img.cornerSpeedThreshold = prjData.cornerSpeedThreshold;
			}
			else
			{
				img.cornerSpeedThreshold = prjData.cornerSpeedThreshold2;
			}

			// Scale factor 1, 1.5 or 2.25 chosen from the video height through getPixelMode.
			img.magnification = getMagnification(isMain);
			img.fps = (isMain) ? prjData.videoInfo1.videoEncodedFrameRate : prjData.videoInfo2.videoEncodedFrameRate;
			img.gpsRate = (isMain) ? prjData.gpsRate : prjData.gpsRate2;
			img.GpsDataList = (isMain) ? prjData.gpsTrajectory : prjData.gpsTrajectory2;

			VideoInfo vInfo = (isMain) ? prjData.videoInfo1 : prjData.videoInfo2;
			VideoInfo vInfo_sub = (isMain) ? prjData.videoInfo1_sub : prjData.videoInfo2_sub;

			// ========  オブジェクト枠の位置確定（ビデオソース画像サイズから）
			int margneLR = vInfo.videoImageSourceWidth/20;
			// Together with margneLR above, each margin is a twentieth of the source size, so
			// 1920x1080 gives 96 and 54 pixels. Auto-placed panels sit inside these margins.
			int margneUD = vInfo.videoImageSourceHeight/20;

			// ========  コース表示枠設定
			int courseDiagramSize = (isMain) ? prjData.rectCourseDiagramImageSetting : prjData.rectCourseDiagramImageSetting2;
			bool courseDiagramFlg = (isMain) ? prjData.rectCourseDiagramImageDispFlg : prjData.rectCourseDiagramImageDispFlg2;
			// A *Setting value of 1 means the user placed the panel; in that mode the matching
			// DispFlg can hide it. Any other setting leaves the panel visible. The same rule is
			// repeated for the panels below.
			if( courseDiagramSize == 1 && courseDiagramFlg == false )
			{
				img.isDispCourse = false;	// オブジェクト自体不可視
			}
			else
			{
				img.isDispCourse = true;
			}

			// ========  スピードメーター枠設定
			int speedMeterSize = (isMain) ? prjData.rectSpeedMeterImageSetting : prjData.rectSpeedMeterImageSetting2;
			bool speedMeterFlg = (isMain) ? prjData.rectSpeedMeterImageDispFlg : prjData.rectSpeedMeterImageDispFlg2;
			if( speedMeterSize == 1 && speedMeterFlg == false )
			{
				img.isDispSpeedMeter = false;	// オブジェクト自体不可視
			}
			else
			{
				img.isDispSpeedMeter = true;
			}

			// ========  Gセンサー枠設定
			int gSensorSize = (isMain) ? prjData.rectGSensorImageSetting : prjData.rectGSensorImageSetting2;
			bool gSensorFlg = (isMain) ? prjData.rectGSensorImageDispFlg : prjData.rectGSensorImageDispFlg2;
			if( gSensorSize == 1 && gSensorFlg == false )
			{
				img.isDispGSensor = false;	// オブジェクト自体不可視
			}
			else
			{
				img.isDispGSensor = true;
			}

			// ========  周回表示枠設定
			int lapTimeSize = (isMain) ? prjData.rectLapTimeImageSetting : prjData.rectLapTimeImageSetting2;
			bool lapTimeFlg = (isMain) ? prjData.rectLapTimeImageDispFlg : prjData.rectLapTimeImageDispFlg2;
			if( lapTimeSize == 1 && lapTimeFlg == false )
			{
				img.isDispLapTime = false;	// オブジェクト自体不可視
			}
			else
			{
				img.isDispLapTime = true;
			}

			// ========  走行距離表示枠設定
			int distanceSize = (isMain) ? prjData.rectDistanceImageSetting : prjData.rectDistanceImageSetting2;
			bool distanceFlg = (isMain) ? prjData.rectDistanceImageDispFlg : prjData.rectDistanceImageDispFlg2;
			// Unlike the other panels, the distance panel is shown only when it is user-placed and
			// its flag is on; auto layout hides it.
			if( distanceSize == 1 && distanceFlg == true )
			{
				img.isDispDistance = true;
			}
			else
			{
				img.isDispDistance = false;	// オブジェクト自体不可視
			}

			// ========  グラフ表示枠設定
			int graphSize = (isMain) ? prjData.rectGraphSetting : prjData.rectGraphSetting2;
			bool graphFlg = (isMain) ? prjData.rectGraphDispFlg : prjData.rectGraphDispFlg2;
			// && binds tighter than ||, so the sub side always hides the graph, whatever its
			// settings.
			if( graphSize == 1 && graphFlg == false || !isMain)			// サブでは表示しないため切る
			{
				img.isDispGraph = false;	// オブジェクト自体不可視
			}
			else
			{
				img.isDispGraph = true;
			}

			// ================  スピードメーター素材の取得
			int savedMeter = GPSCommon.getCurrentMeter();
			// Resets the shared current-meter selection to 0 when the stored index is more than
			// two past the size of the meter list.
			if( meterList.Count+2 < savedMeter )
			{
				GPSCommon.setCurrentMeter( 0 );
			}

			// スピードメーター表示設定チェック
			speedMeterSize = (isMain) ? prjData.rectSpeedMeterImageSetting : prjData.rectSpeedMeterImageSetting2;
			int speedMeterZoom = 0;

			// Auto layout takes zoom 1–3 from the video height; a user-placed meter uses the
			// project's own zoom value.
			if( speedMeterSize != 1 )
			{
				speedMeterZoom = getPixelMode(isMain);
			}
			else
			{
				speedMeterZoom = (isMain) ? prjData.speedMeterZoom : prjData.speedMeterZoom2;
			}
			MeterDefine meterDefine = new MeterDefine();
			// The design lookup fills meterDefine through ref alongside the returned image array.
			Image[] meterImages = GPSLayoutControlForm.getSpeedMeterImageArr(( isMain ) ? prjData.speedMeterDesign : prjData.speedMeterDesign2, ref meterDefine);
			// The image array is indexed by the zoom itself, while every MeterDefine table below
			// is indexed by zoom-1.
			img.speedMeterImage = meterImages[speedMeterZoom];

			if( speedMeterSize != 1 )
			{
				// Auto placement puts the meter at the bottom-left inside the margins: at height
				// 1080, a 300-pixel-high image lands at y = 1080-300-54 = 726.
				img.speedMeterDispPos = new Point( margneLR, vInfo.videoImageSourceHeight - img.speedMeterImage.Height - margneUD );
			}
			else
			{
				img.speedMeterDispPos = new Point( ( isMain ) ? (int)prjData.rectSpeedMeterImage.Location.X : (int)prjData.rectSpeedMeterImage2.Location.X, ( isMain ) ? (int)prjData.rectSpeedMeterImage.Location.Y : (int)prjData.rectSpeedMeterImage2.Location.Y );
			}

			img.speedMeterLineLength = meterDefine.lineLongLength[speedMeterZoom-1];
			img.speedMeterBackLength = meterDefine.lineShortLength[speedMeterZoom-1];
			img.speedMeterLineThick = meterDefine.lineSize[speedMeterZoom-1];
			img.speedMeterStartAngle = meterDefine.startAngle[speedMeterZoom-1];
			img.speedMeterEndAngle = meterDefine.topSpeedAngle[speedMeterZoom-1];
			// The needle color comes from the first three lineColor entries and is the same at
			// every zoom.
			img.speedMeterLineColor = Color.FromArgb( meterDefine.lineColor[0], meterDefine.lineColor[1], meterDefine.lineColor[2] );
			img.speedMeterMaxSpeed = meterDefine.topSpeed[speedMeterZoom-1];
			img.speedMeterCenter = new Point( meterDefine.lineCenterPosX[speedMeterZoom-1], meterDefine.lineCenterPosY[speedMeterZoom-1] );
			// The speed digits are positioned in screen space by adding the meter's display
			// position, while the needle center stays relative to the meter image.
			img.speedMeterNumberDispPos = new Point( img.speedMeterDispPos.X + meterDefine.meterCharPosX[speedMeterZoom-1], img.speedMeterDispPos.Y + meterDefine.meterCharPosY[speedMeterZoom-1] );

			// ================  周回タイム表示枠の初期設定
			lapTimeSize = (isMain) ? prjData.rectLapTimeImageSetting : prjData.rectLapTimeImageSetting2;
			int lapTimeZoom = (isMain) ? prjData.lapTimeZoom : prjData.lapTimeZoom2;
			// A user-placed lap panel picks its image from lapTimeZoom; auto placement below picks
			// it from the video height instead.
			if( lapTimeSize == 1 )
			{
				switch( lapTimeZoom )
				{
					case 1:
						img.lapPanelImage = Resources.lapPanel1;
						break;
					case 2:
						img.lapPanelImage = Resources.lapPanel2;
						break;
					case 3:
						img.lapPanelImage = Resources.lapPanel3;
						break;
				}
				int posX = (isMain) ? (int)prjData.rectLapTimeImage.Location.X : (int)prjData.rectLapTimeImage2.Location.X;
				int posY = (isMain) ? (int)prjData.rectLapTimeImage.Location.Y : (int)prjData.rectLapTimeImage2.Location.Y;
				img.lapPanelPos = new Point( posX, posY );
				// The four lap digit rows sit 72 units right of the panel and 8.5, 30.8, 53 and
				// 75.4 units down, scaled by the zoom. Zoom 2 puts row 1 at posX+108, posY+12.
				img.lapNumber1Pos = new Point( posX + (int)(72 * getMagnification(lapTimeZoom)), posY + (int)( 8.5 * getMagnification(lapTimeZoom) ) );
				img.lapNumber2Pos = new Point( posX + (int)(72 * getMagnification(lapTimeZoom)), posY + (int)( 30.8 * getMagnification(lapTimeZoom) ) );
				img.lapNumber3Pos = new Point( posX + (int)(72 * getMagnification(lapTimeZoom)), posY + (int)( 53 * getMagnification(lapTimeZoom) ) );
				img.lapNumber4Pos = new Point( posX + (int)(72 * getMagnification(lapTimeZoom)), posY + (int)( 75.4 * getMagnification(lapTimeZoom) ) );
			}
			else
			{
				switch( getPixelMode( isMain ) )
				{
					case 1:
						img.lapPanelImage = Resources.lapPanel1;
						break;
					case 2:
						img.lapPanelImage = Resources.lapPanel2;
						break;
					case 3:
						img.lapPanelImage = Resources.lapPanel3;
						break;
				}

				// Auto placement anchors the panel at the top-right: for width 1920 and a 250-wide
				// image, x = 1920-250-96 = 1574, and y = 54+5 = 59.
				int lapPanelPosX = vInfo.videoImageSourceWidth - img.lapPanelImage.Width - margneLR; ;
				int lapPanelPosY = margneUD + 5;

				img.lapPanelPos = new Point( lapPanelPosX, lapPanelPosY );
				// Here the offsets are scaled by the video-height factor rather than by
				// lapTimeZoom.
				img.lapNumber1Pos = new Point( lapPanelPosX + (int)(72 * getMagnification(isMain)), lapPanelPosY + (int)( 8.5 * getMagnification(isMain) ) );
				img.lapNumber2Pos = new Point( lapPanelPosX + (int)(72 * getMagnification(isMain)), lapPanelPosY + (int)( 30.8 * getMagnification(isMain) ) );
				img.lapNumber3Pos = new Point( lapPanelPosX + (int)(72 * getMagnification(isMain)), lapPanelPosY + (int)( 53 * getMagnification(isMain) ) );
				img.lapNumber4Pos = new Point( lapPanelPosX + (int)(72 * getMagnification(isMain)), lapPanelPosY + (int)( 75.4 * getMagnification(isMain) ) );
			}

			// ================  走行距離表示枠の初期設定
			distanceSize = (isMain) ? prjData.rectDistanceImageSetting : prjData.rectDistanceImageSetting2;
			img.distancePanelImage = null;
			RectangleF distanceImage = (isMain) ? prjData.rectDistanceImage : prjData.rectDistanceImage2;
			// The font is 60% of the user rectangle's height and never below 2: a height of 30
			// gives 18. The auto branch replaces this value.
			int distanceFontSize = (int)(distanceImage.Height*0.6);
			if( distanceFontSize < 2 )
			{
				distanceFontSize = 2;
			}
			if( distanceSize == 1 )
			{
				img.distancePanelPos = new Point(( int )distanceImage.Location.X, ( int )distanceImage.Location.Y );
				// Digits start distanceFontSize*3 pixels right of the panel origin, for example 54
				// pixels with font 18.
				img.distanceNumberPos = new Point( img.distancePanelPos.X + distanceFontSize*3, img.distancePanelPos.Y );
			}
			else
			{
				switch( getPixelMode( isMain ) )
				{
					case 1:
						distanceFontSize = 13;
						break;
					case 2:
						distanceFontSize = 20;
						break;
					case 3:
						distanceFontSize = 28;
						break;
				}

				int height = (isMain) ? prjData.videoInfo1.videoImageSourceHeight/5 : prjData.videoInfo2.videoImageSourceHeight/5;
				// Auto position is left of center by the margin and the lap panel width, and below
				// a fifth of the height. For 1920x1080, a 250-wide lap panel and font 28, that is
				// x = 960-96-250 = 614, y = 216+54+28 = 298. It relies on the lap panel image
				// chosen above.
				img.distancePanelPos = new Point( vInfo.videoImageSourceWidth/2 - margneLR - img.lapPanelImage.Width, height + margneUD + distanceFontSize );
				img.distanceNumberPos = new Point( img.distancePanelPos.X + distanceFontSize*3, img.distancePanelPos.Y );
			}
			img.distanceFontSize = distanceFontSize;

			// ================  Gセンサー素材の取得
			int savedSensor = GPSCommon.getCurrentSendor();
			// Same reset rule as for the meter: a stored sensor index more than two past the list
			// size goes back to 0.
			if( sensorList.Count+2 < savedSensor )
			{
				GPSCommon.setCurrentSensor( 0 );
			}

			// Gセンサー表示設定チェック
			gSensorSize = (isMain) ? prjData.rectGSensorImageSetting : prjData.rectGSensorImageSetting2;
			int gSensorZoom = 0;
			if( gSensorSize != 1 )
			{
				gSensorZoom = getPixelMode( isMain );
			}
			else
			{
				gSensorZoom = (isMain) ? prjData.gSensorZoom : prjData.gSensorZoom2;
			}
			SensorDefine sensorDefine = new SensorDefine();
			Image[] sensorImages = GPSLayoutControlForm.getGSensorMeterImageArr(( isMain ) ? prjData.gSensorDesign : prjData.gSensorDesign2, ref sensorDefine);
			// As with the meter, the image array is indexed by the zoom while the SensorDefine
			// tables use zoom-1.
			img.GSensorImage = sensorImages[gSensorZoom];

			if( gSensorSize != 1 )
			{
				// Auto placement puts the sensor directly right of the speed meter on the same
				// bottom margin, so the speed meter's position and image must already be set.
				img.GSensorDispPos = new Point( img.speedMeterDispPos.X + img.speedMeterImage.Width, vInfo.videoImageSourceHeight - img.GSensorImage.Height - margneUD );
			}
			else
			{
				img.GSensorDispPos = new Point(( isMain ) ? ( int )prjData.rectGSensorImage.Location.X : ( int )prjData.rectGSensorImage2.Location.X, ( isMain ) ? ( int )prjData.rectGSensorImage.Location.Y : ( int )prjData.rectGSensorImage2.Location.Y );
			}

			img.GSensorLength = sensorDefine.sensorLength[gSensorZoom-1];
			img.GSensorCenter = new Point( sensorDefine.sensorCenterPosX[gSensorZoom-1], sensorDefine.sensorCenterPosY[gSensorZoom-1] );

			// A sensor definition with mode value 4 sets isMax4G; any other value clears it.
			if( sensorDefine.sensorMode[gSensorZoom-1] == 4 )
			{
				img.isMax4G = true;
			}
			else
			{
				img.isMax4G = false;
			}

			// ========  サブカメラ表示枠設定
			bool isValidSubImage = true;
			int subImageSize = (isMain) ? prjData.rectSubCameraImageSetting : prjData.rectSubCameraImageSetting2;
			RectangleF subCameraImage = (isMain) ? prjData.rectSubCameraImage : prjData.rectSubCameraImage2;
			bool subImageFlg = (isMain) ? prjData.rectSubCameraImageDispFlg : prjData.rectSubCameraImageDispFlg2;
			// The sub frame is laid out only when a sub video path is set and this side's sub
			// display flag is on.
			if( vInfo_sub.videoFilePath.Equals("") || subImageFlg == false )
			{
				isValidSubImage = false;
			}
			if( isValidSubImage )
			{
				int subImageWidth, subImageHeight;
				if( subImageSize == 1 )
				{
					subImageWidth = (int)subCameraImage.Size.Width;
					// Widths and heights are rounded down to even numbers, the same way
					// createAVSfile sizes its BilinearResize, so the frame and the resized clip
					// match.
					if( subImageWidth % 2 == 1 )
					{
						subImageWidth--;
					}
					subImageHeight = (int)subCameraImage.Size.Height;
					if( subImageHeight % 2 == 1 )
					{
						subImageHeight--;
					}
					img.frameImageSize = new Point( subImageWidth, subImageHeight );
					img.frameImageDispPos = new Point( (int)subCameraImage.Location.X, (int)subCameraImage.Location.Y );
				}
				else
				{
					// For 1920x1080, 1920/3.5 = 548.57 gives 548 and 1080/3.5 gives 308. The frame
					// becomes 549x309 and sits at x = 1920-548-92 = 1280, y = 59. That is one
					// pixel left of where createAVSfile overlays the clip.
					subImageWidth = (int)(vInfo.videoImageSourceWidth/3.5);
					if( subImageWidth % 2 == 1 )
					{
						subImageWidth--;
					}
					subImageHeight = (int)(vInfo.videoImageSourceHeight/3.5);
					if( subImageHeight % 2 == 1 )
					{
						subImageHeight--;
					}
					img.frameImageSize = new Point( subImageWidth + 1, subImageHeight + 1 ); // +1pixelはサブカメラ表示枠の境界線用
					img.frameImageDispPos = new Point( vInfo.videoImageSourceWidth-(int)(vInfo.videoImageSourceWidth/3.5)-(margneLR-4), margneUD+5 );
				}
			}
			// ========  状況表示枠設定
			img.titleImagePos = ( isMain ) ? new Point( ( int )prjData.rectImage.X, ( int )prjData.rectImage.Y ) : new Point( ( int )prjData.rectImage2.X, ( int )prjData.rectImage2.Y );
			string path = ( isMain ) ? prjData.imagePath : prjData.imagePath2;
			// Any exception while loading the image is swallowed, which leaves no title image.
			if( path != null && path.Length > 0 )
			{
				Image imgGPSData = null;
				try
				{
					imgGPSData = new Bitmap( path );
				}
				catch( System.Exception )
				{
				}
				if( imgGPSData != null )
				{
					// When not fixed size, the image is redrawn at the size of this side's rectImage
					// and the loaded original is disposed.
					if( !prjData.isFixedSizeImage )	// 固定でなければリサイズ
					{
						RectangleF rectImage = ( isMain ) ? prjData.rectImage : prjData.rectImage2;
						Bitmap bmpGPSData = new Bitmap( ( int )rectImage.Width, ( int )rectImage.Height );
						Graphics g_view = Graphics.FromImage( bmpGPSData );
						g_view.DrawImage( imgGPSData, 0, 0, ( int )rectImage.Width, ( int )rectImage.Height );
						g_view.Dispose();
						imgGPSData.Dispose();
						img.titleImage = bmpGPSData;
					}
					else
					{
						img.titleImage = imgGPSData;
					}
				}
			}
			// Layout is done; the progress values that follow mark the lap and font stages.
			sender.ReportProgress( 3 );
			
			// ========  グラフ表示枠設定
			if( isMain )
			{
				// Graph data is set only for the main side, which matches isDispGraph always being
				// false on the sub side.
				graphSize = (isMain) ? prjData.rectGraphSetting : prjData.rectGraphSetting2;
				RectangleF graph = (isMain) ? prjData.rectGraph : prjData.rectGraph2;
				if( graphSize == 1 )
				{
					img.graphPos = ( isMain ) ? new Point( ( int )prjData.rectGraph.X, ( int )prjData.rectGraph.Y ) : new Point( ( int )prjData.rectGraph2.X, ( int )prjData.rectGraph2.Y );
					img.rectGraphImage = ( isMain ) ? prjData.rectGraph : prjData.rectGraph2;
				}
				else
				{
					// The auto graph starts half a frame width left of the lap panel and is
					// W/2-margin wide, so it ends one margin short of the panel. With the panel at
					// 1574 it runs from 614 to 1478. This depends on lapPanelPos set above.
					int width = (isMain) ? img.lapPanelPos.X - prjData.videoInfo1.videoImageSourceWidth/2 : img.lapPanelPos.X - prjData.videoInfo2.videoImageSourceWidth/2;
					int height = (isMain) ? prjData.videoInfo1.videoImageSourceHeight/5 : prjData.videoInfo2.videoImageSourceHeight/5;
					int posX = width;
					int posY = margneUD;
					img.graphPos = new Point( posX, posY );
					int graphWidth = (isMain) ? prjData.videoInfo1.videoImageSourceWidth/2 - margneLR : prjData.videoInfo2.videoImageSourceWidth/2 - margneLR;
					int graphHeight = height;
					img.rectGraphImage = new RectangleF( 0, 0, graphWidth, graphHeight );
				}

				// グラフには使わないが使うかもしれないから設定しておく
				img.maxLapDistance = this.maxLapLength;
				img.maxSpeed = this.maxSpeed;
				img.lapDistanceList1 = this.lapDistanceList1;
				img.lapDistanceList2 = this.lapDistanceList2;

				// The second trajectory is attached only when it has points.
				if( prjData.gpsTrajectory2 != null && prjData.gpsTrajectory2.Count > 0 )
				{
					img.GpsDataList2 = prjData.gpsTrajectory2;
				}
			}
			sender.ReportProgress( 5 );

			// ========  コース表示枠設定
			courseDiagramSize = (isMain) ? prjData.rectCourseDiagramImageSetting : prjData.rectCourseDiagramImageSetting2;
			RectangleF courseDiagramImage = (isMain) ? prjData.rectCourseDiagramImage : prjData.rectCourseDiagramImage2;
			// A user-placed course diagram copies its rectangle and setting; otherwise the diagram
			// goes to the top-left margin corner.
			if( courseDiagramSize == 1 )
			{
				img.coursesDispPos =  new Point( (int)courseDiagramImage.Location.X, (int)courseDiagramImage.Location.Y );
				img.rectCourseDiagramImageSetting = 1;
				img.rectCourseDiagramImage = courseDiagramImage;
			}
			else
			{
				img.coursesDispPos = new Point( margneLR, margneUD );
			}

			img.coursesList = prjData.courseTrajectory;

			// ========  LAPデータ
			img.startFrame = 0;
			// isSetStartFrom holds the first output-checked row, or -1 until one is found.
			// isSetEndFrom becomes non-zero once an end is found, and only then is endFrame
			// computed.
			int isSetStartFrom = -1;
			int isSetEndFrom = 0;
			int endFrame = 0;
			ArrayList lapDataOutputList = (isMain) ? prjData.lapDataOutputList : prjData.lapDataOutputList2;
			ArrayList lapDataList = (isMain) ? prjData.lapDataList : prjData.lapDataList2;
			// Element 0 of each lapDataOutputList row is the output check. The range runs from the
			// first checked row up to the row before the next unchecked one, or to the last row if
			// that row is checked.
			for(int i=0; i < lapDataOutputList.Count ; i++ )
			{
				string[] lapDataOut = (string[])lapDataOutputList[i];
				if( GPSCommon.isTrue(lapDataOut[0]) && isSetStartFrom == -1 )
				{
					// With a start sector chosen, the offset comes from column 33+(startSector-1)
					// of this lap's sector row; createAVSfile reads the same column to move the
					// video start.
					if( prjData.startSector > 0 )
					{
						int pos = prjData.startSector-1;

						string[] rdOut = (string[])((isMain)?prjData.sectorDataList:prjData.sectorDataList2)[i];
						img.offsetSectorPointer = int.Parse(rdOut[33+pos]);
					}
					isSetStartFrom = i;
					img.startLAP = i;
				}
				if( (isSetStartFrom != -1 && GPSCommon.isFalse(lapDataOut[0])) || ( i == lapDataOutputList.Count-1 && GPSCommon.isTrue(lapDataOut[0]) ) )
				{
					string[] lapData = (string[])lapDataList[i];
					// When an unchecked row ends the range, the time is taken from the previous
					// row, which is the last checked lap.
					if( isSetStartFrom != -1 && GPSCommon.isFalse( lapDataOut[0] ) )
					{
						lapData = (string[])lapDataList[i-1];
					}
					// 時刻から経過秒に変換
					string[] timeSt = lapData[6].Split('.');
					// Lap time text such as "1:23.456" loses its fraction and is split on ':' into
					// as many of h, m and s as are present, then one second is added: 1:23.456
					// gives 60+23+1 = 84.
					int sec = 0;
					if( timeSt.Length > 0 )
					{
						string[] timeSt2 = timeSt[0].Split(':');
						string h = "0";string m = "0";string s = "0";
						if( timeSt2.Length == 3 )
						{
							h = timeSt2[0];
							m = timeSt2[1];
							s = timeSt2[2];
						}
						else if( timeSt2.Length == 2 )
						{
							m = timeSt2[0];
							s = timeSt2[1];
						}
						else if( timeSt2.Length == 1 )
						{
							s = timeSt2[0];
						}

  						sec = int.Parse(h)*60*60;
  						sec += int.Parse(m)*60;
  						sec += int.Parse(s) + 1;
					}
					img.endLapTimeSec = sec;

					// Set here so the endFrame calculation below runs; the break keeps only the
					// first end found.
					isSetEndFrom = i+1;
					if( isSetStartFrom != -1 && GPSCommon.isFalse( lapDataOut[0] ) )
					{
						img.endLAP = i-1;
						break;
					}
					else
					{
						img.endLAP = i;
						break;
					}
				}
			}

			img.existsFormationLAP = ((isMain) ? prjData.isExistsFormationLap : prjData.isExistsFormationLap2) ? 0 : 1;// チェックオフされていたら+1する
			// endFrame is the overlay's frameSpan plus frames for 5 seconds, the lead-in offset
			// and the after timing. At 30 fps with offsetTime 2 and afterTiming 3, that adds 300
			// frames. It stays 0 when no end was found, and createAVSfile then leaves the trim end
			// at 0.
			if( isSetEndFrom != 0 )
			{
				// 終了フレーム＝フレーム数＋(秒数＊フレームレート)
				endFrame = img.frameSpan + (int)(img.fps*(5+offsetTime+afterTiming));
			}


			// ========  比較LAPデータ判定
			for(int i=0; i < lapDataOutputList.Count ; i++ )
			{
				string[] lapDataOut = (string[])lapDataOutputList[i];
				// Keeps the last row whose element 1 is checked as the comparison lap.
				if( GPSCommon.isTrue(lapDataOut[1]) )		// 基準LAP以外
				{
					img.compareLAP = i;
				}
			}

			// Current video position in milliseconds.
			img.seekTime = (int)(vInfo.videoCurrentPosition*1000);

			int courseLapFontSize = 16;
			int lapTimeFontSize = 6;
			int distanceFontLap = 6;
			int courseLengthFontSize = 14;
			int speedMeterFontSize = 10;
			// Course distance text size by video height: 14, 16 or 20.
			switch( getPixelMode( isMain ) )
			{
				case 1:
					courseLengthFontSize = 14;
					break;
				case 2:
					courseLengthFontSize = 16;
					break;
				case 3:
					courseLengthFontSize = 20;
					break;
			}

			// With a second trajectory the course text grows by half, so 16 becomes 24.
			if( prjData.gpsTrajectory2 != null && prjData.gpsTrajectory2.Count > 0 )
			{
				courseLengthFontSize = (int)(courseLengthFontSize * 1.5);
			}


			// The lap counter font follows the speed meter: its zoom when user-placed, otherwise
			// the video height, giving 16, 22 or 30.
			speedMeterSize = (isMain) ? prjData.rectSpeedMeterImageSetting : prjData.rectSpeedMeterImageSetting2;
			speedMeterZoom = (isMain) ? prjData.speedMeterZoom : prjData.speedMeterZoom2;

			if( speedMeterSize == 1 )
			{
				switch( speedMeterZoom )
				{
					case 1:
						courseLapFontSize = 16;
						break;
					case 2:
						courseLapFontSize = 22;
						break;
					case 3:
						courseLapFontSize = 30;
						break;
				}
			}
			else
			{
				switch( getPixelMode( isMain ) )
				{
					case 1:
						courseLapFontSize = 16;
						break;
					case 2:
						courseLapFontSize = 22;
						break;
					case 3:
						courseLapFontSize = 30;
						break;
				}
			}
			// speedMeterFontSize is chosen from the G-sensor's placement and zoom, giving 10, 12
			// or 16.
			gSensorSize = (isMain) ? prjData.rectGSensorImageSetting : prjData.rectGSensorImageSetting2;
			gSensorZoom = (isMain) ? prjData.gSensorZoom : prjData.gSensorZoom2;

			if( gSensorSize == 1 )
			{
				switch( gSensorZoom )
				{
					case 1:
						speedMeterFontSize = 10;
						break;
					case 2:
						speedMeterFontSize = 12;
						break;
					case 3:
						speedMeterFontSize = 16;
						break;
				}
			}
			else
			{
				switch( getPixelMode( isMain ) )
				{
					case 1:
						speedMeterFontSize = 10;
						break;
					case 2:
						speedMeterFontSize = 12;
						break;
					case 3:
						speedMeterFontSize = 16;
						break;
				}
			}

			// Lap time and lap distance fonts share one size, 9, 14 or 20, chosen by zoom or by
			// video height.
			lapTimeSize = (isMain) ? prjData.rectLapTimeImageSetting : prjData.rectLapTimeImageSetting2;
			lapTimeZoom = (isMain) ? prjData.lapTimeZoom : prjData.lapTimeZoom2;
			if( lapTimeSize == 1 )
			{
				switch( lapTimeZoom )
				{
					case 1:
						lapTimeFontSize = 9;
						distanceFontLap = 9;
						break;
					case 2:
						lapTimeFontSize = 14;
						distanceFontLap = 14;
						break;
					case 3:
						lapTimeFontSize = 20;
						distanceFontLap = 20;
						break;
				}
			}
			else
			{
				switch( getPixelMode( isMain ) )
				{
					case 1:
						lapTimeFontSize = 9;
						distanceFontLap = 9;
						break;
					case 2:
						lapTimeFontSize = 14;
						distanceFontLap = 14;
						break;
					case 3:
						lapTimeFontSize = 20;
						distanceFontLap = 20;
						break;
				}
			}
			sender.ReportProgress( 7 );

			// 周回部分表示
			Font font = new Font("Arial", courseLapFontSize, FontStyle.Bold|FontStyle.Italic );
			img.createNumberParts( Color.LightGreen, font );
			// The variable font is reused: this first instance is disposed here, and the variable
			// then holds the lap-time font, which createLapPanelPartsSet1 also needs before it is
			// disposed.
			font.Dispose();

			font = new Font("Arial", lapTimeFontSize, FontStyle.Bold );
			img.createNumberParts( Color.LightGray, font );

			Font font2 = new Font("Arial", distanceFontLap, FontStyle.Bold );
			img.createNumberParts( Color.Orange, font2 );

			Font font3 = new Font("Arial", distanceFontSize, FontStyle.Bold );
			img.createNumberParts( Color.Yellow, font3, true );

			// These two calls reuse font and font2, so they must run before those fonts are
			// disposed just below.
			img.createLapPanelPartsSet1( Color.LightGray, font );
			img.createLapPanelPartsSet2( Color.Orange, font2 );

			font.Dispose();
			font2.Dispose();
			font3.Dispose();

			// コース位置ポインタ作成
			Font fontLength = new Font("Arial", courseLengthFontSize );
			img.createCoursePointParts1( Resources.GPS_Position_Mark, fontLength );
			img.createCoursePointParts2( Resources.GPS_Position_Mark, fontLength );
			fontLength.Dispose();

			Font fontSpeed = new Font("Arial", speedMeterFontSize );
			img.createCoursePointParts3( Resources.GPS_Position_Mark, fontSpeed );
			fontSpeed.Dispose();

			// The TRIP label is built even when the distance panel is hidden, using size 10 in
			// that case.
			if( img.isDispDistance == false )
			{
				distanceFontSize = 10;
			}
			Font fontDistance = new Font("Arial", distanceFontSize, FontStyle.Bold );
			img.createDistanceLabelParts( "TRIP:          m", fontDistance );
			fontDistance.Dispose();

			// The course point text size is also passed as a plain number.
			img.pointFontSize = courseLengthFontSize;
			sender.ReportProgress( 10 );
			
			img.lapDataList = lapDataList;
			// Total count of laps, taken from the full lap list rather than only the checked ones.
			img.totalLapCount = lapDataList.Count;	// 周回数データ
			// startLapCount is the 1-based number of the first checked row. endLapCount is the
			// 1-based number of the last checked row in that run: checked rows 2–4 of 6 give 3 and
			// 5, and a run that reaches the final row ends at the row count.
			for(int i=0; i <lapDataOutputList.Count ; i++ )
			{
				string[] lapDataOut = (string[])lapDataOutputList[i];
				if( GPSCommon.isTrue(lapDataOut[0]) && img.startLapCount == 0 )
				{
					img.startLapCount = i+1;

					if( isMain && img.isDispGraph == true)
					{
						// For the main side with a graph, the second list's first checked row
						// gives startLapCount2; the ==0 guard keeps the first match.
						for( int n = 0; n < prjData.lapDataOutputList2.Count ; n++ )
						{
							if( GPSCommon.isTrue(((string[])prjData.lapDataOutputList2[n])[0]) && img.startLapCount2 == 0 )
							{
								img.startLapCount2 = n+1;
							}
						}
					}

				}
				if( GPSCommon.isFalse(lapDataOut[0]) && img.startLapCount != 0 )
				{
					img.endLapCount = i;
					break;
				}
				else if( GPSCommon.isTrue(lapDataOut[0]) && img.startLapCount != 0 && i == lapDataOutputList.Count-1 )
				{
					img.endLapCount = i+1;
					break;
				}
			}

			// 本ラップタイム計測OFF状態ファイル解析用
			string baseTime = "";
			string baseName = "";
			// Walks rows up to and including the first checked one, indexing lapDataList in step
			// with lapDataOutputList, so the two lists must be parallel. Whenever element 2
			// changes, element 9 is used as a trajectory index, and that trajectory row's element
			// 1 becomes the base time.
			for(int i=0; i <lapDataOutputList.Count ; i++ )
			{
				string[] lapData = (string[])lapDataList[i];
				if( baseName.Equals(lapData[2]) == false )	// 基準LAP名比較
				{
					int idx = int.Parse(lapData[9]);
					if( isMain )
					{
						string[] track = (string[])prjData.gpsTrajectory[idx];
						baseTime = track[1];
					}
					else
					{
						string[] track = (string[])prjData.gpsTrajectory2[idx];
						baseTime = track[1];
					}
					baseName = lapData[2];
					img.baseTimeFrameNo = idx;
				}
				if( GPSCommon.isTrue(((string[])lapDataOutputList[i])[0]) )	// 基準LAPチェック
				{
					int idx = int.Parse(lapData[9]);
					// The trajectory index of the first checked lap.
					img.startLapFrameNo = idx;
					break;
				}
			}
			DateTime baseTimeTmp;
			// Expects the form HHmmss.fff, such as 123045.500. If parsing fails, the method
			// returns an empty string before the overlay is saved or any script is written.
			if( DateTime.TryParseExact( baseTime, "HHmmss.fff", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.None, out baseTimeTmp ) )
			{
				img.baseLapTime = baseTimeTmp;
			}
			else
			{
				return "";
			}

			// ベストラップ解析
			DateTime minTime = DateTime.MaxValue;
			int bestLapCount = 0;
			for( int i=0; i < lapDataList.Count; i++)
			{
				string[] lapData = (string[])lapDataList[i];
				DateTime time = img.convStr2Time( lapData[6] );
				if( minTime > time )
				{
					minTime = time;
					bestLapCount = i + 1;
				}
			}
			img.bestLapCount = bestLapCount;
			img.bestLapTime = minTime;

			// ========  ラップコントロールラインポインタ
			if( prjData.trackLineInfo.gpsPointStartX != 0.0f )
			{
				img.ctrlLineStart = new DPoint( prjData.trackLineInfo.gpsPointStartX, prjData.trackLineInfo.gpsPointStartY );
				img.ctrlLineEnd = new DPoint( prjData.trackLineInfo.gpsPointEndX, prjData.trackLineInfo.gpsPointEndY );
			}
			else
			{
				img.ctrlLineStart = new DPoint( prjData.controlLineInfo.gpsPointStartX, prjData.controlLineInfo.gpsPointStartY );
				img.ctrlLineEnd = new DPoint( prjData.controlLineInfo.gpsPointEndX, prjData.controlLineInfo.gpsPointEndY );
			}

			// Each offset is clamped to its own video's current position so the computed start
			// frame cannot go negative. For example, position 1.5 with offset 3 becomes offset 1.5.
			if( vInfo.videoCurrentPosition - offsetTime < 0 )
			{
				offsetTime = vInfo.videoCurrentPosition;
			}
			if( !vInfo_sub.videoFilePath.Equals("") )
			{
				if( vInfo_sub.videoCurrentPosition - offsetTimeSub < 0 )
				{
					offsetTimeSub = vInfo_sub.videoCurrentPosition;
				}
			}
			// For example, an offset of 1.5 s at 29.97 fps gives 44 frames. This count shifts
			// every subtitle's start and end frame in the scripts.
			img.offsetFrameCount = (int)(offsetTime * vInfo.videoEncodedFrameRate);
			sender.ReportProgress( 13 );

			// ========= ファイルに保存
			string	outputTempPath;												// プレビュー出力パス
			string strMain = "_main";
			if( !isMain ) strMain = "_sub";
			// The main and sub sides write separate .tmp files, so exporting both sides does not
			// overwrite either one.
			outputTempPath = GPSPath.temporaryDirPath + "\\linkinfo" + strMain + ".tmp";
			img.Save( outputTempPath, sender );
			string outputAVSPath = GPSPath.temporaryDirPath + "\\linkinfo";
			sender.ReportProgress( 100 );

			// Must be taken before createAVSfile runs, because its corner-speed subtitles read
			// this list.
			resultList = img.cornerSpeedResultList;

			// ================  中間ファイルを作成

			createAVSfile( outputAVSPath, outputTempPath, vInfo.videoFilePath, vInfo_sub.videoFilePath, img.startGPSDataPosition-img.baseTimeFrameNo, img.offsetSectorPointer, endFrame, offsetTime, offsetTimeSub, img.offsetFrameCount, isSetStartFrom, img.lapPanelImage.Height, img.GSensorDispPos.X+img.GSensorImage.Width, img.GSensorDispPos.Y, isMain );

			// Matches the name createAVSfile gives the main script.
			return outputAVSPath+strMain+".avs";
		}

		/// <summary>
		/// Writes outputPath plus "_main.avs" or "_sub.avs", together with "_sub1.avs" (the trimmed
		/// main clip with audio) and, when a sub camera is used, "_sub2.avs" (the trimmed sub
		/// clip), all in Shift_JIS. The main script loads the helpers, overlays the sub clip if
		/// there is one, converts to RGB24, superimposes tmpfile and then appends title,
		/// corner-speed and sector-time subtitles.
		/// </summary>
		private void createAVSfile( string outputPath, string tmpfile, string mov1, string mov2, int initPos, int offsetGPSDataPos, int endFrame, double offsetTime, double offsetTimeSub, int offsetFrame, int startLap, int lapPanelHeight, int gSensorEndX, int gSensorY, bool isMain )
		{
			string movBase = mov1;
			string movSub = mov2;
			// Taken before any swap, so the audio always comes from mov1, even when the sub video
			// is shown as the main picture.
			string movDSS2 = mov1;						// ビデオエンコード完了位置により、エンコーダにより処理速度が劇的に低下する現象回避用

			VideoInfo vInfo = (isMain) ? prjData.videoInfo1 : prjData.videoInfo2;
			VideoInfo vInfo_sub = (isMain) ? prjData.videoInfo1_sub : prjData.videoInfo2_sub;

			bool isValidSubImage = (isMain) ? prjData.rectSubCameraImageDispFlg : prjData.rectSubCameraImageDispFlg2;
			bool isChangeMain = (isMain) ? prjData.rectSubCameraImageChangeMainFlg : prjData.rectSubCameraImageChangeMainFlg2;
			// With "sub as main" set and a sub video shown, paths and video infos swap, so every
			// later use of vInfo refers to the sub camera.
			if( isChangeMain && !movSub.Equals("") && isValidSubImage )
			{
				// サブ映像をメインにする場合は基準、サブを反転させる
				string movTemp = movSub;movSub = movBase;movBase = movTemp;
				VideoInfo vInfoTmp = vInfo_sub;vInfo_sub = vInfo;vInfo = vInfoTmp;
			}

			// Margins come from the possibly swapped video info.
			int margneLR = vInfo.videoImageSourceWidth/20;
			int margneUD = vInfo.videoImageSourceHeight/20;

			string[] vTitles = (isMain) ? prjData.videoTitleLines : prjData.videoTitleLines2;

			// ================  中間ファイルを作成
			string strMain = "_main";
			if( !isMain ) strMain = "_sub";
			using( StreamWriter avsFile = new StreamWriter( outputPath+strMain+".avs" , false,Encoding.GetEncoding("shift_jis") ) )
			{
				avsFile.WriteLine("SetMemoryMax(256)");

				string avsSubPath1 = outputPath+strMain+"_sub1.avs";
				string avsSubPath2 = outputPath+strMain+"_sub2.avs";

				// 情報メッセージ用フォントスタイル
				int superImposeBorderType = 0;
				// Used later as the font size of auto-placed title lines: 18, 26 or 32 by video
				// height.
				int fontType = getPixelMode( isMain );
				switch( fontType )
				{
					case 1:
						superImposeBorderType = 18;
						break;
					case 2:
						superImposeBorderType = 26;
						break;
					case 3:
						superImposeBorderType = 32;
						break;
				}

				// 中間生成ファイルによって、違う方法でResizeすると画質が変わってしまう現象に対処するため。
				int startVideoFrameCount;
				int endVideoFrameCount = 0;
				using( StreamWriter avsSubFile = new StreamWriter( avsSubPath1, false,Encoding.GetEncoding("shift_jis") ) )
				{
					avsSubFile.WriteLine("SetMemoryMax(256)");
					// The helper clip takes its picture from movBase and its audio from movDSS2,
					// then joins them with AudioDub.
					avsSubFile.WriteLine("video=DSS2( \"" + movBase + "\", fps="+vInfo.videoEncodedFrameRate+")");
					avsSubFile.WriteLine("audio=DirectShowSource( \"" + movDSS2 + "\", video=false, audio=true)");		// 中間ファイルでマルチスレッドで被って、MP3エンコードで失敗したりすることがあるため、
																														// SwitchとDirectShowSourceでサウンドを分離して合成するようにする
					avsSubFile.WriteLine("AudioDub(video, audio)");

					// With a position of 12.5 s, an offset of 2 s and 30 fps this gives (10.5*30)
					// = 315; getStartFrameNo adds 0.
					startVideoFrameCount = (int)((vInfo.videoCurrentPosition-offsetTime) * vInfo.videoEncodedFrameRate)+getStartFrameNo( isMain );
					// If endFrame is 0, the end stays 0, which AviSynth's Trim reads as the clip's
					// last frame. Otherwise the end is capped at this side's main video length in
					// frames, taken from the unswapped info.
					if( endFrame > 0 )
					{
						endVideoFrameCount = startVideoFrameCount + endFrame;
						double endCount = (isMain) ? prjData.videoInfo1.videoDuration*prjData.videoInfo1.videoEncodedFrameRate : prjData.videoInfo2.videoDuration*prjData.videoInfo2.videoEncodedFrameRate;
						if( endVideoFrameCount > (int)endCount )
						{
							endVideoFrameCount = (int)endCount;
						}
					}

					// サブ映像挿入時は、反転をサブビデオのみにしてみる
					bool mirror = (isMain) ? prjData.rectSubCameraImageMirrorDispFlg && isMain : prjData.rectSubCameraImageMirrorDispFlg2 && !isMain;// サブ映像プレビューは反転しない
					// mirror is this side's mirror flag. Sub1 flips only when the clips are
					// swapped, and sub2 flips only when they are not, so the flip always lands on
					// the clip from the sub camera file.
					if( mirror && isChangeMain && !movSub.Equals("") && isValidSubImage )
					{
						avsSubFile.WriteLine("FlipHorizontal()");
					}

					if( prjData.startSector > 0 )
					{
						// セクターを採用している場合は開始位置を進める
						int pos = prjData.startSector-1;

						string[] rdOut = (string[])((isMain)?prjData.sectorDataList:prjData.sectorDataList2)[startLap];
						int gpsRate = (isMain) ? prjData.gpsRate : prjData.gpsRate2;
						// Column 33+(startSector-1) counts GPS samples: a value of 50 at 10 Hz and
						// 30 fps moves the start forward 150 frames.
						int sectorOffsetFrame = (int)((float.Parse(rdOut[33+pos]) / gpsRate) * vInfo.videoEncodedFrameRate);
						startVideoFrameCount += sectorOffsetFrame;
					}

					avsSubFile.WriteLine("Trim(" + startVideoFrameCount + "," + endVideoFrameCount + ")");
				}

				// Without a sub clip, the main script only loads the trimmed clip and superimposes
				// the overlay.
				if( movSub.Equals("") || !isValidSubImage )
				{
					avsFile.WriteLine("DirectShowSource( \"" + avsSubPath1 + "\", seekzero=true, seek=false)");
					avsFile.WriteLine("ConvertToRGB24()" );
					avsFile.WriteLine("Superimpose( \"" + tmpfile + "\" )");
				}
				else
				{
					using( StreamWriter avsSubFile = new StreamWriter( avsSubPath2, false,Encoding.GetEncoding("shift_jis") ) )
					{
						avsSubFile.WriteLine("SetMemoryMax(256)");
						avsSubFile.WriteLine("DSS2( \"" + movSub + "\", fps="+vInfo.videoEncodedFrameRate+")");

						// The sub clip uses its own position and offsetTimeSub but the main
						// video's frame rate, so both clips are counted at the same rate.
						int startVideoFrameCount2 = (int)((vInfo_sub.videoCurrentPosition-offsetTimeSub) * vInfo.videoEncodedFrameRate)+getStartFrameNo( isMain );
						int endVideoFrameCount2 = 0;
						if( endFrame > 0 )
						{
							endVideoFrameCount2 = startVideoFrameCount2 + endFrame;
							// The cap uses the sub video's own length.
							double endCount = (isMain) ? prjData.videoInfo1_sub.videoDuration*prjData.videoInfo1_sub.videoEncodedFrameRate : prjData.videoInfo2_sub.videoDuration*prjData.videoInfo2_sub.videoEncodedFrameRate;
							if( endVideoFrameCount2 > (int)endCount )
							{
								endVideoFrameCount2 = (int)endCount;
							}
						}

						if( prjData.startSector > 0 )
						{
							// セクターを採用している場合は開始位置を進める
							int pos = prjData.startSector-1;

							string[] rdOut = (isMain) ? (string[])prjData.sectorDataList[startLap] : (string[])prjData.sectorDataList2[startLap];
							int gpsRate = (isMain) ? prjData.gpsRate : prjData.gpsRate2;
							int sectorOffsetFrame = (int)((float.Parse(rdOut[33+pos]) / gpsRate) * vInfo.videoEncodedFrameRate);
							startVideoFrameCount2 += sectorOffsetFrame;
						}

						// サブ映像挿入時は、
						bool mirror = (isMain) ? prjData.rectSubCameraImageMirrorDispFlg && isMain : prjData.rectSubCameraImageMirrorDispFlg2 && !isMain;// サブ映像プレビューは反転しない
						if( mirror && !isChangeMain && !movSub.Equals("") && isValidSubImage )
						{
							avsSubFile.WriteLine("FlipHorizontal()");
						}
						avsSubFile.WriteLine("Trim(" + startVideoFrameCount2 + "," + endVideoFrameCount2 + ")");
					}

					// c1 is the main clip; the following unnamed load becomes last, the sub clip
					// that is resized and overlaid.
					avsFile.WriteLine("c1 =  DirectShowSource( \"" + avsSubPath1 + "\", seekzero=true, seek=false)");
					avsFile.WriteLine("DirectShowSource( \"" + avsSubPath2 + "\", seekzero=true, seek=false)");
					int subSizeIndex = (isMain) ? prjData.rectSubCameraImageSetting : prjData.rectSubCameraImageSetting2;
					RectangleF subCameraImage = (isMain) ? prjData.rectSubCameraImage : prjData.rectSubCameraImage2;
					int subSizeWidth, subSizeHeight;
					// The size is rounded to even numbers exactly as outputTemporaryFile sized the
					// frame.
					if( subSizeIndex == 1 )
					{
						subSizeWidth = (int)subCameraImage.Width;
						if( subSizeWidth % 2 == 1 )
						{
							subSizeWidth--;
						}
						subSizeHeight = (int)subCameraImage.Height;
						if( subSizeHeight % 2 == 1 )
						{
							subSizeHeight--;
						}
						avsFile.WriteLine("BilinearResize( " + subSizeWidth + ", " + subSizeHeight + ")");
					}
					else
					{
						subSizeWidth = (int)(vInfo.videoImageSourceWidth/3.5);
						if( subSizeWidth % 2 == 1 )
						{
							subSizeWidth--;
						}
						subSizeHeight = (int)(vInfo.videoImageSourceHeight/3.5);
						if( subSizeHeight % 2 == 1 )
						{
							subSizeHeight--;
						}
						avsFile.WriteLine("BilinearResize( " + subSizeWidth + ", " + subSizeHeight + ")");
					}
					if( subSizeIndex == 1 )
					{
						avsFile.WriteLine("Overlay( c1, last, " + ((int)subCameraImage.Location.X) + ", " + ((int)subCameraImage.Location.Y) + " )");
					}
					else
					{
						// For a 1920-wide main clip and a 548-wide sub clip, x = 1920-548-91 =
						// 1281 and y = 59. That is one pixel inside the 549x309 frame drawn at
						// 1280.
						avsFile.WriteLine("Overlay( c1, last, c1.width - last.width - " + (margneLR-5) + ", " + (margneUD+5) + " )");
					}
					avsFile.WriteLine("ConvertToRGB24()" );
					avsFile.WriteLine("Superimpose( \"" + tmpfile + "\" )");
				}
				int posTitleSetting = (isMain) ? prjData.posTitleSetting : prjData.posTitleSetting2;
				bool posTitleFlg = (isMain) ? prjData.posTitleDispFlg : prjData.posTitleDispFlg2;
				PointF posTitle = (isMain) ? prjData.posTitle : prjData.posTitle2;

				float fontSize = (isMain) ? prjData.fontSizeTitle : prjData.fontSizeTitle2;
				// For example, a stored size of 20 becomes 26.
				fontSize *= FONTSIZE_COEFFICIENT;
				if( posTitleSetting == 1 )
				{
					if( posTitleFlg )
					{
						// Lines stack one scaled font size apart; at 26, the second line sits 26
						// pixels below the first.
						for( int i = 0 ; i < vTitles.Length ; i ++ )
						{
							avsFile.WriteLine("Subtitle(last, \"" + vTitles[i]  + "\", " + ((int)posTitle.X) + ", " + ((int)(posTitle.Y+(fontSize*i))) + ", 0, framecount(last) - 1, \"" + GPSCommon.getFontName() + "\", " + fontSize + ")");
						}
					}
				}
				else
				{
					// Every auto-placed title line goes at the same spot, sized by
					// superImposeBorderType, and fontSize only sets that position. With width
					// 1920, fontSize 26 and margin 96, x = 1920-364-96 = 1460 and y =
					// 54+lapPanelHeight+26.
					for( int i = 0 ; i < vTitles.Length ; i ++ )
					{
						int rectW = (int)(vInfo.videoImageSourceWidth-(fontSize*14)-margneLR);
						int rectY = margneUD+lapPanelHeight+(int)fontSize;
						avsFile.WriteLine("Subtitle(last, \"" + vTitles[i]  + "\", " + rectW + ", " + rectY + ", 0, framecount(last) - 1, \"" + GPSCommon.getFontName() + "\", " + superImposeBorderType + ")");
					}
				}

				posTitleSetting = (isMain) ? prjData.posCornerSpeedSetting : prjData.posCornerSpeedSetting2;
				posTitleFlg = (isMain) ? prjData.posCornerSpeedDispFlg : prjData.posCornerSpeedDispFlg2;
				// Corner speeds are written when they are user-placed and enabled, or always when
				// the setting is 0 (auto); any other setting writes none.
				if( posTitleSetting == 1 && posTitleFlg == true || posTitleSetting == 0 )
				{
					string[] lines = analyzeCornerSpeed( offsetFrame, gSensorEndX, isMain );
					for( int i=0; i < lines.Length; i ++ )
					{
						avsFile.WriteLine( lines[i] );
					}
				}

				posTitleSetting = (isMain) ? prjData.posSectorTimeSetting : prjData.posSectorTimeSetting2;
				posTitleFlg = (isMain) ? prjData.posSectorTimeDispFlg : prjData.posSectorTimeDispFlg2;
				// Sector times are written only when they are user-placed and enabled.
				if( posTitleSetting == 1 )
				{
					if( posTitleFlg )
					{
						string[] lines = analyzeSectorTime( initPos, offsetGPSDataPos, offsetFrame, gSensorEndX, gSensorY, isMain );
						for( int i=0; i < lines.Length; i ++ )
						{
							avsFile.WriteLine( lines[i] );
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns four Subtitle lines per corner result: a Top Speed label with its value and a
		/// Bottom Speed label with its value. Each is shown from the result's frame plus
		/// offsetFrame for dispTime seconds. An empty resultList gives an empty array.
		/// </summary>
		private string[] analyzeCornerSpeed( int offsetFrame, int gSensorEndX, bool isMain )
		{
			int px = (isMain) ? (int)prjData.posCornerSpeed.X : (int)prjData.posCornerSpeed2.X;
			int py = (isMain) ? (int)prjData.posCornerSpeed.Y : (int)prjData.posCornerSpeed2.Y;
			int dispTime = prjData.dispCornerSpeedTime;
			if( !isMain )
			{
				dispTime = prjData.dispCornerSpeedTime2;
			}
			float fontSize = (isMain) ? prjData.fontSizeCornerSpeed : prjData.fontSizeCornerSpeed2;
			VideoInfo vInfo = (isMain) ? prjData.videoInfo1 : prjData.videoInfo2;

			int posIndex = (isMain) ? prjData.posCornerSpeedSetting : prjData.posCornerSpeedSetting2;
			// A user-placed size is truncated to a whole number before scaling: 12.7 becomes 12,
			// then 15.6.
			if( posIndex == 1 )
			{
				px = (isMain) ? (int)prjData.posCornerSpeed.X : (int)prjData.posCornerSpeed2.X;
				py = (isMain) ? (int)prjData.posCornerSpeed.Y : (int)prjData.posCornerSpeed2.Y;
				fontSize = (isMain) ? (int)prjData.fontSizeCornerSpeed : (int)prjData.fontSizeCornerSpeed2;
			}
			else
			{
				int margneUD2 = vInfo.videoImageSourceHeight/20;
				fontSize = 0;
				int fontType = getPixelMode( isMain );
				switch( fontType )
				{
					case 1:
						fontSize = 18;
						break;
					case 2:
						fontSize = 26;
						break;
					case 3:
						fontSize = 32;
						break;
				}
				// Auto placement puts the text two font sizes right of the G-sensor and four font
				// sizes above the bottom margin. At height 720 the font is 26 and py = 720-36-104
				// = 580.
				px = (int)(gSensorEndX+fontSize*2);
				py = (int)(vInfo.videoImageSourceHeight-margneUD2-fontSize*4);
				fontSize = (int)(fontSize);
			}
			fontSize *= FONTSIZE_COEFFICIENT;

			ArrayList lines = new ArrayList();
			for( int i=0; i < resultList.Count; i++ )
			{
				string[] result = (string[])resultList[i];
				// For frame 400, offsetFrame 44, 30 fps and dispTime 3, the subtitle runs from
				// frame 444 to 534. result[2] must parse as an integer for the start frame.
				int seTime = (int)(float.Parse(result[2]) + vInfo.videoEncodedFrameRate*dispTime + offsetFrame);
				int count = int.Parse( result[2] ) + offsetFrame;
				string start = count.ToString();
				string line = "Subtitle(last, \"Top Speed:          km/h\", " + px + "," + (int)( py + fontSize * 0.5f ) + ", " + start + ", " + seTime + ", \"" + GPSCommon.getFontName() + "\", " + fontSize + ")";
				lines.Add( line );
				string speed = result[0];
				// Speeds are padded on the left to three characters so values of different lengths
				// line up.
				if( speed.Length == 1 )
				{
					speed = "  " + speed;
				}
				else if( speed.Length == 2 )
				{
					speed = " " + speed;
				}
				// Values are drawn 7 font sizes to the right in a font 1.5 times larger. Labels
				// sit half a font lower than their values, so Top is at py+0.5f and Bottom at
				// py+2f.
				line = "Subtitle(last, \"" + speed + "\", " + (int)(px+fontSize*7) + "," + py + ", " + start + ", " + seTime + ", \"" + GPSCommon.getFontName() + "\", " + fontSize*1.5 + ")";
				lines.Add( line );

				line = "Subtitle(last, \"Bottom Speed:       km/h\", " + px + "," + (int)( py + fontSize * 1.5 + fontSize * 0.5 ) + ", " + start + ", " + seTime + ", \"" + GPSCommon.getFontName() + "\", " + fontSize + ")";
				lines.Add( line );
				speed = result[1];
				if( speed.Length == 1 )
				{
					speed = "  " + speed;
				}
				else if( speed.Length == 2 )
				{
					speed = " " + speed;
				}
				line = "Subtitle(last, \"" + speed + "\", " + (int)(px+fontSize*7) + "," + (int)( py + fontSize * 1.5 ) + ", " + start + ", " + seTime + ", \"" + GPSCommon.getFontName() + "\", " + fontSize*1.5 + ")";
				lines.Add( line );
			}
			return (string[])lines.ToArray( typeof( string ));
		}

		/// <summary>
		/// Returns two Subtitle lines, a gap and the best time, for each sector passed after the
		/// start position. It compares each lap's sector time with the same sector of row bestLap.
		/// Columns 0–10 of a sector row hold times and columns 11–21 hold the matching GPS sample
		/// positions.
		/// </summary>
		private string[] analyzeSectorTime( int initPos, int offsetGPSDataPos, int offsetFrame, int gSensorEndX, int gSensorY, bool isMain )
		{
			int sx = (isMain) ? (int)prjData.posSectorTime.X : (int)prjData.posSectorTime2.X;
			int sy = (isMain) ? (int)prjData.posSectorTime.Y : (int)prjData.posSectorTime2.Y;
			int dispTime = prjData.dispSectorTime;
			if( !isMain )
			{
				dispTime = prjData.dispSectorTime2;
			}
			float fontSize = (isMain) ? prjData.fontSizeSectorTime : prjData.fontSizeSectorTime2;
			VideoInfo vInfo = (isMain) ? prjData.videoInfo1 : prjData.videoInfo2;

			int posIndex = (isMain) ? prjData.posSectorTimeSetting : prjData.posSectorTimeSetting2;
			// From createAVSfile this method is reached only with setting 1, so there the user
			// position and size apply.
			if( posIndex == 0 )
			{
				int fontType = GPSCommon.getPixelMode( vInfo.videoImageSourceHeight );
				switch( fontType )
				{
					case 1:
						fontSize = 18;
						break;
					case 2:
						fontSize = 26;
						break;
					case 3:
						fontSize = 32;
						break;
				}
				sx = (int)(gSensorEndX+fontSize);
				sy = (int)(gSensorY-fontSize);
				fontSize = (int)(fontSize);
			}
			fontSize *= FONTSIZE_COEFFICIENT;


			// ================  解析用の値の準備
			int gpsRate = (isMain) ? prjData.gpsRate : prjData.gpsRate2;
			ArrayList lines = new ArrayList();
			ArrayList sectorDataList = (isMain) ? prjData.sectorDataList : prjData.sectorDataList2;
			for( int lap=0; lap < sectorDataList.Count; lap ++ )
			{
				string[] outs = (string[])sectorDataList[lap];
				for( int j =0; j < 11; j++ )
				{
					// A null time ends that lap's sectors.
					if( outs[j] == null )
					{
						break;
					}

					// Sectors whose GPS position lies before the video start (initPos plus the
					// sector offset) are skipped.
					if( initPos+offsetGPSDataPos > float.Parse(outs[11+j]) )
					{
						continue;
					}
					// For sector point 500, initPos 200 and no sector offset at 10 Hz and 30 fps:
					// 300 samples are 30 s, so with offsetFrame 44 the start is 944 and the end
					// adds dispTime seconds.
					float seconds = (float.Parse(outs[11+j]) - initPos-offsetGPSDataPos);
					int seTime = (int)(seconds / gpsRate * vInfo.videoEncodedFrameRate+vInfo.videoEncodedFrameRate*dispTime + offsetFrame);
					int start = (int)(seconds / gpsRate * vInfo.videoEncodedFrameRate+offsetFrame);

					// A sector landing exactly on frame 0 is skipped.
					if( start == 0 )
					{
						continue;
					}

					int bestLapIdx = bestLap;
					string bestTime = ((string[])sectorDataList[bestLapIdx])[j];
					if( bestTime == null )
					{
						continue;
					}
					DateTime dt1 = DateTime.Parse( GPSCommon.getExactTime( bestTime ) );
					DateTime dt2 = DateTime.Parse( GPSCommon.getExactTime( outs[j] ) );
					// ts is the best time minus the current time. A slower or equal sector gives a
					// span of zero or less, shown with '+' and its magnitude; a faster one is
					// shown with '-'.
					TimeSpan ts = dt1 - dt2;
					if( !((isMain) ? prjData.isExistsFormationLap : prjData.isExistsFormationLap2) )
					{
						// The increment comes after the lookup, so it changes only the lap number
						// printed.
						bestLapIdx++;	// フォーメーション周回なしの時は1周ずらし
					}

					string result = "";
					if( ts.TotalMilliseconds <= 0 )
					{
						result += "+";
						ts = ts.Duration();
					}
					else
					{
						result += "-";
					}

					// Minutes appear only when non-zero, and then seconds get two digits. A gap of
					// 0.85 s becomes "+0.850", padded to ten characters.
					string sec = (ts.Minutes) + ":";
					if( sec == "0:" )
					{
						sec = "";
					}

					string secResult;
					if( sec != "" )
					{
						secResult = ts.Seconds.ToString("00") + ".";
					}
					else
					{
						secResult = (ts.Seconds) + ".";
					}
					result = result + sec + secResult;

					result = result + (ts.Milliseconds).ToString("000");

					if( result.Length < 10 )
					{
						result = result.PadLeft( 10 );
					}

					string curTime = "";
					// The best time drops a zero hour and then a zero minute. For 35.2 s the text
					// is "35.200", padded to nine characters.
					string h = dt1.Hour + ":";
					string m;
					if( h == "0:" )
					{
						h = "";
						m = dt1.Minute + ":";
					}
					else
					{
						m = dt1.Minute.ToString("00") + ":";
					}
					string s;
					if( m == "0:" )
					{
						m = "";
						s = dt1.Second + ".";
					}
					else
					{
						s = dt1.Second.ToString("00") + ".";
					}
					string ms = dt1.Millisecond.ToString("000");
					if( h != "" )
					{
						curTime += h;
					}
					if( m != "" )
					{
						curTime += m;
					}
					curTime = curTime + s + ms;

					if( curTime.Length < 9 )
					{
						curTime = curTime.PadLeft( 9 );
					}

					// The Gap line sits at sy, and the best-lap line one scaled font size below
					// it.
					string line2 = "Subtitle(last, \"            Gap     " + result + "\", " + sx + "," + sy + ", " + start + ", " + seTime + ", \"" + GPSCommon.getFontName() + "\", " + fontSize + ")";
					lines.Add( line2 );
					string line = "Subtitle(last, \"Best Lap Sector " + bestLapIdx.ToString().PadLeft(3) + "  " + curTime + "\", " + sx + "," + (int)( sy+fontSize ) + ", " + start + ", " + seTime+ ", \"" + GPSCommon.getFontName() + "\", " + fontSize + ")";
					lines.Add( line );
				}
			}
			return (string[])lines.ToArray( typeof( string ));
		}

		/// <summary>
		/// Returns 0 on every path, so the start-frame sums in createAVSfile rest only on position
		/// and offset. The loop still parses element 9 of the first lap row.
		/// </summary>
		private int getStartFrameNo( bool isMain )
		{
			int offsetGPSDataPos = 0;

			ArrayList lapDataOutputList = (isMain) ? prjData.lapDataOutputList : prjData.lapDataOutputList2;
			for(int i=0; i < lapDataOutputList.Count ; i++ )
			{
				string[] lapDataOut = (isMain) ? (string[])prjData.lapDataOutputList[i] : (string[])prjData.lapDataOutputList2[i];
				if( i == 0 )
				{
					string[] lapData = (isMain) ? (string[])prjData.lapDataList[i] : (string[])prjData.lapDataList2[i];
					offsetGPSDataPos = int.Parse(lapData[9]);
				}
				if( GPSCommon.isTrue(lapDataOut[0]) )
				{
					return 0;
				}
			}
			return 0;
		}

		/// <summary>
		/// Maps this side's source height to 1, 2 or 3: up to 590 gives 1 (480 or 576 lines), up to
		/// 900 gives 2 (720) and anything taller gives 3 (1080). Most size tables in this class are
		/// chosen by this result.
		/// </summary>
		private int getPixelMode( bool isMain )
		{
			VideoInfo vInfo = (isMain) ? prjData.videoInfo1 : prjData.videoInfo2;

			int ret = 0;
			if( vInfo.videoImageSourceHeight <= 590 )
			{
				ret = 1;// GPSCommon.PIXEL_MODE_480P
			}
			else if( vInfo.videoImageSourceHeight <= 900 )
			{
				ret = 2;//GPSCommon.PIXEL_MODE_720P
			}
			else
			{
				ret = 3;//GPSCommon.PIXEL_MODE_1080P
			}
			return ret;
		}
		/// <summary>
		/// Multiplies base layout offsets such as the lap-panel digit positions, using the
		/// video-height mode.
		/// </summary>
		private float getMagnification( bool isMain )
		{
			float ret = 0;
			switch( getPixelMode( isMain ) )
			{
				case 1:// GPSCommon.PIXEL_MODE_480P
					ret = 1;
					break;
				case 2:// GPSCommon.PIXEL_MODE_720P
					ret = 1.5f;
					break;
				case 3:// GPSCommon.PIXEL_MODE_1080P
					ret = 2.25f;
					break;
			}
			return ret;
		}
		/// <summary>
		/// Same factors keyed by an explicit zoom value; any value other than 1–3 gives 0.
		/// </summary>
		private float getMagnification( int zoom )
		{
			float ret = 0;
			switch( zoom )
			{
				case 1:
					ret = 1;
					break;
				case 2:
					ret = 1.5f;
					break;
				case 3:
					ret = 2.25f;
					break;
			}
			return ret;
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Releases the designer container only on explicit disposal, then passes the call to
			// Control.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
