/*
 * Shows the laps of one or two GPS logs as a speed chart, a G-sensor plot and a track map, with
 * labels for speed, distance, lap number and a lap column, and plays them back over time. setdata
 * copies the current lap's samples of each log out of the project data, tracks the map extent and
 * top speed, and hands the lists to the three controls. PlayPoint then pushes one sample position
 * to all three. A DispatcherTimer turns elapsed wall-clock time times the chosen rate into sample
 * positions, and when a lap is passed it loads the next one and keeps playing. The second log's
 * position is scaled by the ratio of sample rates and, with a start sector chosen, shifted so both
 * laps meet at that sector. initWindow needs prjData and mainWnd to be set.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Threading;
using GPSLoggerVideoLink3.Common;
using GPSLoggerVideoLink3.Controls;
using GPSLoggerVideoLink3.Data;
using GPSLoggerVideoLink3.Properties;

namespace GPSLoggerVideoLink3.Window
{
	public class GPSGraphWindow : Form
	{
		/// <summary>
		/// Timer intervals in milliseconds for the /2, x1, x2, x4 and x8 modes, picked by
		/// setPlayMagnification. 1000 / 21 is 47 by integer division, so the three faster modes
		/// share one interval and differ only in playRate.
		/// </summary>
		public const int Play_Magnificatio_05 = 246;
		public const int Play_Magnificatio_1 = 123;
		public const int Play_Magnificatio_2 = 1000 / 21;
		public const int Play_Magnificatio_4 = 1000 / 21;
		public const int Play_Magnificatio_8 = 1000 / 21;
		/// <summary>
		/// Sample steps per mode, returned by setPlaySetp into PlayStep.
		/// </summary>
		public const int Play_Step_05 = 1;
		public const int Play_Step_1 = 1;
		public const int Play_Step_2 = 1;
		public const int Play_Step_4 = 2;
		public const int Play_Step_8 = 4;

		/// <summary>
		/// Index of the first lap flagged in column 0 of lapDataOutputList (initLap2 does the same
		/// for lapDataOutputList2). setdata starts from it when currentLap is -1.
		/// </summary>
		public int initLap;

		public int initLap2;

		private bool isPlaying;

		/// <summary>
		/// Extent of the first log's map coordinates seen by setdata. The min fields start at
		/// int.MaxValue so the first sample sets them. None of the four is reset between laps, so
		/// the box only grows.
		/// </summary>
		private int drawMaxX;

		private int drawMaxY;

		/// <summary>
		/// Running distance of the last editDispInfo call, in column 7's distance unit. It is
		/// rebuilt from the lap start on each call.
		/// </summary>
		private double lapDistance;

		/// <summary>
		/// Sample position at which the current timing started; TickTimer adds the samples elapsed
		/// since startDt to it.
		/// </summary>
		private int eventStartPlayPoint;

		private MainWindow mainWindow;

		/// <summary>
		/// Rows of the current lap copied out of prjData.gpsTrajectory and gpsTrajectory2 by
		/// setdata. sellapDataList holds log 1's lap row and, if selected, log 2's.
		/// </summary>
		public ArrayList selgpsTrajectory = new ArrayList();

		public ArrayList selgpsTrajectory2 = new ArrayList();

		public ArrayList sellapDataList = new ArrayList();

		/// <summary>
		/// Index in the full trajectory of each lap's first copied sample, or -1 before one is
		/// copied; editDispInfo reads the sample before it.
		/// </summary>
		public int startGpsData = -1;

		public int startGpsData2 = -1;

		/// <summary>
		/// -1 means no lap is loaded. setdata then starts from initLap, and
		/// comboBox1_SelectedIndexChanged does nothing.
		/// </summary>
		public int currentLap = -1;

		public int currentLap2 = -1;

		public ProjectData prjData;

		private int drawMinX = int.MaxValue;

		private int drawMinY = int.MaxValue;

		private DispatcherTimer mTimer;

		/// <summary>
		/// Timer interval in milliseconds from setPlayMagnification; it is 0 until a speed button
		/// is checked.
		/// </summary>
		private double PlayMagnification;

		/// <summary>
		/// Wall-clock origin of the current timing. It is reset on play, on a speed change and on
		/// every non-trajectory OnChanged.
		/// </summary>
		private DateTime startDt = DateTime.Now;

		private DateTime endDt = DateTime.Now;

		private int PlayStep = 1;

		/// <summary>
		/// Playback speed relative to the log's own sample rate: 0.5, 1, 2, 4 or 8.
		/// </summary>
		private double playRate = 1.0;

		/// <summary>
		/// Highest speed in km/h met by setdata. It is never reset, so the speed axis covers all
		/// laps loaded so far.
		/// </summary>
		private float maxSpeed;

		private IContainer components;

		private Button button1;

		private SplitContainer splitContainer1;

		private SplitContainer splitContainer2;

		private GPSGraphGSensorCtrl gpsGraphGSensorCtrl1;

		private GPSGraphTrackCtrl gpsGraphTrackCtrl1;

		private Button button2;

		private RadioButton radioButton1;

		private RadioButton radioButton2;

		private RadioButton radioButton3;

		private RadioButton radioButton4;

		private RadioButton radioButton5;

		private GroupBox groupBox1;

		private GroupBox groupBox3;

		private GroupBox groupBox2;

		private GroupBox groupBox4;

		private Label label2;

		private Label label1;

		private Panel panel1;

		private Label label8;

		private Label label7;

		private Label label6;

		private Label label5;

		private Label label4;

		private Label label3;

		private GPSGraphSpeedChartCtrl2 gpsGraphSpeedChartCtrl21;

		private ComboBox comboBox1;

		private Label label9;

		public MainWindow mainWnd
		{
			set
			{
				mainWindow = value;
			}
		}

		/// <summary>
		/// The getter reads the speed chart. The setter pushes the same sample position to all
		/// three controls, which is how any change of position reaches the display.
		/// </summary>
		public int PlayPoint
		{
			get
			{
				return gpsGraphSpeedChartCtrl21.wPlayPoint;
			}
			set
			{
				gpsGraphSpeedChartCtrl21.wPlayPoint = value;
				gpsGraphGSensorCtrl1.wPlayPoint = value;
				gpsGraphTrackCtrl1.wPlayPoint = value;
			}
		}

		public GPSGraphWindow()
		{
			InitializeComponent();
			initWindowResource();
		}

		/// <summary>
		/// Stops the timer before disposing so no further Tick reaches the disposed controls.
		/// FormClosing also comes here.
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			mTimer.Stop();
			Dispose();
			Close();
		}

		private void initWindowResource()
		{
			label9.Text = Resources.GPS_Graph_Label_StartSector;
			Text = Resources.GPS_Graph_Title;
			button1.Text = Resources.GPS_Graph_Exit;
			button2.Image = Resources.start;
			groupBox1.Text = Resources.GPS_Graph_GroupBox1;
			groupBox2.Text = Resources.GPS_Graph_GroupBox2;
			groupBox3.Text = Resources.GPS_Graph_GroupBox3;
			groupBox4.Text = Resources.GPS_Graph_GroupBox4;

			isPlaying = false;
			label1.Text = "";
			label2.Text = "";
			label3.Text = "";
			label4.Text = "";
			label5.Text = "";
			label6.Text = "";
			label7.Text = "";
			label8.Text = "";

			// The timer must exist before the next line, because checking radioButton2 runs its
			// handler, which sets mTimer.Interval to 123 ms and the rate to 1. The interval set
			// here is still 0.
			mTimer = new DispatcherTimer();
			mTimer.Interval = TimeSpan.FromMilliseconds(PlayMagnification);
			mTimer.Tick += TickTimer;
			radioButton2.Checked = true;
		}

		public void initWindow()
		{
			// The combo gets sectorLineInfo.Count + 1 entries, and setStartSecotr selects
			// prjData.startSector or 0.
			setStartSecotr(prjData.sectorLineInfo.Count + 1);
			// This overrides the project's start sector with the main window's. The window is shown
			// first, so a lap is loaded and the change handler moves the play position to the
			// sector.
			comboBox1.SelectedIndex = mainWindow.startSector;
		}

		/// <summary>
		/// Handler for the speed chart's Changed event; redraws everything at the current
		/// PlayPoint.
		/// </summary>
		private void OnChanged(object s, EventArgs e)
		{
			OnChanged(s, e, false);
		}

		/// <summary>
		/// Derives both logs' positions from PlayPoint. For example, with gpsRate 10 and gpsRate2
		/// 5, PlayPoint 200 becomes 100 for log 2 before the sector shift. Without trajectory mode
		/// it also rebases startDt and eventStartPlayPoint, so a running playback continues from
		/// here, and it redraws all three controls and the labels. In trajectory mode only the
		/// G-sensor line is redrawn, with the flag passed on.
		/// </summary>
		private void OnChanged(object s, EventArgs e, bool isDrawTrajectory)
		{
			int playPoint = PlayPoint;
			int playPoint2 = PlayPoint;

			// With gpsRate2 at 0, playPoint2 stays equal to PlayPoint.
			if (prjData.gpsRate2 != 0)
			{
				playPoint2 = (int)(playPoint2 * ((float)prjData.gpsRate2 / prjData.gpsRate));

				// Only while log 2 still has a lap here; its laps can run out before log 1's.
				if (comboBox1.SelectedIndex > 0 && currentLap2 < prjData.sectorDataList2.Count)
				{
					int nStartSectorIndex = comboBox1.SelectedIndex - 1;
					String[] lapData = (String[])prjData.sectorDataList[currentLap];
					String[] lapData2 = (String[])prjData.sectorDataList2[currentLap2];
					int nTime = int.Parse(lapData[33 + nStartSectorIndex]);
					int nTime2 = int.Parse(lapData2[33 + nStartSectorIndex]);
					int nGapTime = nTime - nTime2;

					playPoint2 -= nGapTime;

					if (playPoint2 < 0)
					{
						playPoint2 = 0;
					}
				}
			}

			if (!isDrawTrajectory)
			{
				eventStartPlayPoint = PlayPoint;
				startDt = DateTime.Now;
				gpsGraphSpeedChartCtrl21.initSpeedCtrl(playPoint, playPoint2);
				gpsGraphGSensorCtrl1.darwLine(playPoint, playPoint2, isDrawTrajectory);
				gpsGraphTrackCtrl1.drawGpsMapData(playPoint, playPoint2);
				dispInfo(playPoint, playPoint2);
			}
			else
			{
				gpsGraphGSensorCtrl1.darwLine(playPoint, playPoint2, isDrawTrajectory);
			}
		}

		/// <summary>
		/// From here on, a change on the speed chart goes through OnChanged.
		/// </summary>
		private void GPSGraphWindow_Load(object sender, EventArgs e)
		{
			gpsGraphSpeedChartCtrl21.Changed += OnChanged;
		}

		/// <summary>
		/// Same steps as gpsGraphSpeedChartCtrl21_Load: find the first flagged lap of each log,
		/// load it and reset the speed chart to position 0.
		/// </summary>
		private void gpsGraphSpeedCtrl1_Load(object sender, EventArgs e)
		{
			if (prjData != null)
			{
				for (int i = 0; i < prjData.lapDataOutputList.Count; i++)
				{
					if (GPSCommon.isTrue(((string[])prjData.lapDataOutputList[i])[0]))
					{
						initLap = i;
						break;
					}
				}
				for (int j = 0; j < prjData.lapDataOutputList2.Count; j++)
				{
					if (GPSCommon.isTrue(((string[])prjData.lapDataOutputList2[j])[0]))
					{
						initLap2 = j;
						break;
					}
				}
				setdata();
				gpsGraphSpeedChartCtrl21.initSpeedCtrl(0, 0);
			}
		}

		/// <summary>
		/// Loads the next lap pair: initLap and initLap2 when none is loaded, otherwise both
		/// indexes advance by one. Returns false, with the lists left empty, when log 1's lap index
		/// is past lapDataOutputList or the lap is not flagged in column 0. A missing or unflagged
		/// lap in log 2 only leaves log 2 out. Both indexes advance even when false is returned.
		/// </summary>
		private bool setdata()
		{
			if (prjData != null)
			{
				if (currentLap == -1)
				{
					currentLap = initLap;
					currentLap2 = initLap2;
				}
				else
				{
					currentLap++;
					currentLap2++;
				}
				sellapDataList.Clear();
				selgpsTrajectory.Clear();
				selgpsTrajectory2.Clear();
				// The start samples are taken again from the laps loaded below.
				startGpsData = -1;
				startGpsData2 = -1;
				if (prjData.lapDataOutputList.Count > currentLap && GPSCommon.isTrue(((string[])prjData.lapDataOutputList[currentLap])[0]))
				{
					sellapDataList.Add(prjData.lapDataList[currentLap]);
				}
				if (sellapDataList.Count == 0)
				{
					return false;
				}
				if (prjData.lapDataOutputList2.Count > currentLap2 && GPSCommon.isTrue(((string[])prjData.lapDataOutputList2[currentLap2])[0]))
				{
					sellapDataList.Add(prjData.lapDataList2[currentLap2]);
				}
				// Rows stay zero when there is no second lap, so isReading2 stays false.
				int[,] lapRange = new int[4, 2];
				// Columns 9 and 10 of a lap row are read as the first and last trajectory index of
				// the lap. Both ends are included by the loop below.
				for (int k = 0; k < sellapDataList.Count; k++)
				{
					string[] lapData = (string[])sellapDataList[k];
					lapRange[k, 0] = int.Parse(lapData[9]);
					lapRange[k, 1] = int.Parse(lapData[10]);
				}
				bool isReading = false;
				bool isReading2 = false;
				int gpsIndex = 0;
				int gpsIndex2 = 0;
				// An end index of 0 means that log is not read at all.
				if (lapRange[0, 1] != 0)
				{
					gpsIndex = lapRange[0, 0];
					isReading = true;
				}
				if (lapRange[1, 1] != 0)
				{
					gpsIndex2 = lapRange[1, 0];
					isReading2 = true;
				}
				// Walks both logs in step until each passes its end index. A log that ends first
				// just stops adding rows.
				do
				{
					if (isReading && lapRange[0, 1] < gpsIndex)
					{
						isReading = false;
					}
					if (isReading2 && lapRange[1, 1] < gpsIndex2)
					{
						isReading2 = false;
					}
					if (isReading)
					{
						string[] gpsData = (string[])prjData.gpsTrajectory[gpsIndex];
						int mapX = 0;
						int mapY = 0;
						// A sample without columns 13 and 14 counts as map point (0, 0) for the
						// extent.
						if (gpsData[13] != null && gpsData[14] != null)
						{
							mapX = int.Parse(gpsData[13]);
							mapY = int.Parse(gpsData[14]);
						}
						if (drawMaxX < mapX)
						{
							drawMaxX = mapX;
						}
						if (drawMaxY < mapY)
						{
							drawMaxY = mapY;
						}
						if (drawMinX > mapX)
						{
							drawMinX = mapX;
						}
						if (drawMinY > mapY)
						{
							drawMinY = mapY;
						}
						selgpsTrajectory.Add(prjData.gpsTrajectory[gpsIndex]);
						if (startGpsData == -1)
						{
							startGpsData = gpsIndex;
						}
						// Column 7 is scaled by 1.852 into km/h, as in editDispInfo.
						maxSpeed = getmaxSpeed(float.Parse(gpsData[7]) * 1.852f);
						gpsIndex++;
					}
					if (isReading2)
					{
						selgpsTrajectory2.Add(prjData.gpsTrajectory2[gpsIndex2]);
						if (startGpsData2 == -1)
						{
							startGpsData2 = gpsIndex2;
						}
						string[] gpsData2 = (string[])prjData.gpsTrajectory2[gpsIndex2];
						maxSpeed = getmaxSpeed(float.Parse(gpsData2[7]) * 1.852f);
						gpsIndex2++;
					}
				}
				while (isReading || isReading2);
				gpsGraphSpeedChartCtrl21.gpsRate1 = prjData.gpsRate;
				gpsGraphSpeedChartCtrl21.gpsRate2 = prjData.gpsRate2;
				gpsGraphSpeedChartCtrl21.setSelectedDataLists(selgpsTrajectory, selgpsTrajectory2, sellapDataList);
				// Rounds maxSpeed plus 50 to the nearest hundred, then drops 50 when that leaves
				// more than 50 above the top speed. For 123 km/h, 173 / 100 rounds to 2, giving
				// 200. Since 200 - 123 = 77 is over 50, the axis ends at 150. For 180 it stays at
				// 200.
				float speedAxisMax = (float)(Math.Round((maxSpeed + 50f) / 100f) * 100.0);
				if (speedAxisMax - maxSpeed > 50f)
				{
					speedAxisMax -= 50f;
				}
				gpsGraphSpeedChartCtrl21.maxSpeed = speedAxisMax;
				gpsGraphGSensorCtrl1.selgpsTrajectory = selgpsTrajectory;
				gpsGraphGSensorCtrl1.selgpsTrajectory2 = selgpsTrajectory2;
				gpsGraphGSensorCtrl1.sellapDataList = sellapDataList;
				gpsGraphGSensorCtrl1.prjData = prjData;
				gpsGraphTrackCtrl1.prjData = prjData;
				gpsGraphTrackCtrl1.selgpsTrajectory = selgpsTrajectory;
				gpsGraphTrackCtrl1.selgpsTrajectory2 = selgpsTrajectory2;
				gpsGraphTrackCtrl1.sellapDataList = sellapDataList;
				gpsGraphTrackCtrl1.drawMaxX = drawMaxX;
				gpsGraphTrackCtrl1.drawMaxY = drawMaxY;
				gpsGraphTrackCtrl1.drawMinX = drawMinX;
				gpsGraphTrackCtrl1.drawMinY = drawMinY;
				gpsGraphTrackCtrl1.bDrawCentorX = (drawMaxX - drawMinX) / 2;
				gpsGraphTrackCtrl1.bDrawCentorY = (drawMaxY - drawMinY) / 2;
			}
			return true;
		}

		/// <summary>
		/// Returns the larger of Speed and the current maxSpeed; callers store the result back.
		/// </summary>
		public float getmaxSpeed(float Speed)
		{
			if (Speed > maxSpeed)
			{
				return Speed;
			}
			return maxSpeed;
		}

		private void gpsGraphGSensorCtrl1_Load(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Toggles playback. Starting rebases the clock and the start position, so TickTimer counts
		/// from the current position.
		/// </summary>
		private void button2_Click(object sender, EventArgs e)
		{
			if (!isPlaying)
			{
				startDt = DateTime.Now;
				eventStartPlayPoint = PlayPoint;
				isPlaying = true;
				button2.Image = Resources.pause;
				button2.Update();
				mTimer.Start();
			}
			else
			{
				isPlaying = false;
				button2.Image = Resources.start;
				mTimer.Stop();
			}
		}

		/// <summary>
		/// Each tick recomputes the position from elapsed time instead of adding a step, so late
		/// ticks do not slow playback. For example, 1500 ms at x2 with gpsRate 10 gives 1500 × 2 ×
		/// 10 / 1000 = 30 samples past eventStartPlayPoint.
		/// </summary>
		private void TickTimer(object sender, EventArgs e)
		{
			endDt = DateTime.Now;
			TimeSpan timeSpan = endDt - startDt;
			int playPoint = (int)(timeSpan.TotalMilliseconds * playRate * prjData.gpsRate / 1000.0);
			int playPoint2 = (int)(timeSpan.TotalMilliseconds * playRate * prjData.gpsRate2 / 1000.0);

			playPoint += eventStartPlayPoint;

			if (prjData.gpsRate2 != 0)
			{
				// Log 2's share of the start position is scaled by the rate ratio, as in
				// OnChanged.
				playPoint2 += (int)(eventStartPlayPoint * ((float)prjData.gpsRate2 / prjData.gpsRate));

				// With a start sector chosen, the second lap is shifted by the two laps' values in
				// column 33 + sector, so both laps line up at that sector. For example, 300 and
				// 280 pull playPoint2 back by 20. It is clamped at 0. Log 2's laps can run out
				// before log 1's, and then there is nothing to line up.
				if (comboBox1.SelectedIndex > 0 && currentLap2 < prjData.sectorDataList2.Count)
				{
					int nStartSectorIndex = comboBox1.SelectedIndex - 1;
					String[] lapData = (String[])prjData.sectorDataList[currentLap];
					String[] lapData2 = (String[])prjData.sectorDataList2[currentLap2];
					int nTime = int.Parse(lapData[33 + nStartSectorIndex]);
					int nTime2 = int.Parse(lapData2[33 + nStartSectorIndex]);
					int nGapTime = nTime - nTime2;

					playPoint2 -= nGapTime;

					if (playPoint2 < 0)
					{
						playPoint2 = 0;
					}
				}
			}
			else
			{
				// gpsRate2 is zero here, so playPoint2 is still 0 from above and simply follows
				// the first log's start point.
				playPoint2 += eventStartPlayPoint;
			}

			gpsGraphSpeedChartCtrl21.initSpeedCtrl(playPoint, playPoint2);
			gpsGraphGSensorCtrl1.darwLine(playPoint, playPoint2);
			gpsGraphTrackCtrl1.drawGpsMapData(playPoint, playPoint2);
			dispInfo(playPoint, playPoint2);
			// PlayPoint follows the time-based playPoint that is shown, so the end of the lap and
			// the rebase on pause, resume or a speed change use the position shown. Playback runs
			// until both trajectories are passed.
			PlayPoint = playPoint;
			if (PlayPoint <= selgpsTrajectory.Count || PlayPoint <= selgpsTrajectory2.Count)
			{
				return;
			}
			// Both laps are passed, so playback stops and the next lap pair is loaded. If it
			// loads, the speed chart resets and button2_Click starts playback again, since
			// isPlaying is now false. Otherwise all lap state is reset and the first flagged laps
			// are reloaded, with playback left stopped.
			PlayPoint = 0;
			gpsGraphGSensorCtrl1.darwLine(playPoint, playPoint2);
			button2.Image = Resources.start;
			isPlaying = false;
			mTimer.Stop();
			if (setdata())
			{
				gpsGraphSpeedChartCtrl21.initSpeedCtrl(0, 0);
				button2_Click(null, null);
			}
			else
			{
				startGpsData = -1;
				startGpsData2 = -1;
				currentLap = -1;
				currentLap2 = -1;
				initLap = 0;
				initLap2 = 0;
				gpsGraphSpeedChartCtrl21_Load(null, null);
			}
		}

		/// <summary>
		/// Each speed handler sets the interval, step and rate. It then rebases startDt and
		/// eventStartPlayPoint to the current position, so the tick formula does not jump when the
		/// rate changes.
		/// </summary>
		private void radioButton1_CheckedChanged(object sender, EventArgs e)
		{
			PlayMagnification = setPlayMagnification(0);
			mTimer.Interval = TimeSpan.FromMilliseconds(PlayMagnification);
			PlayStep = setPlaySetp(0);
			playRate = 0.5;
			startDt = DateTime.Now;
			eventStartPlayPoint = PlayPoint;
		}

		private void radioButton2_CheckedChanged(object sender, EventArgs e)
		{
			PlayMagnification = setPlayMagnification(1);
			mTimer.Interval = TimeSpan.FromMilliseconds(PlayMagnification);
			PlayStep = setPlaySetp(1);
			playRate = 1.0;
			startDt = DateTime.Now;
			eventStartPlayPoint = PlayPoint;
		}

		private void radioButton3_CheckedChanged(object sender, EventArgs e)
		{
			PlayMagnification = setPlayMagnification(2);
			mTimer.Interval = TimeSpan.FromMilliseconds(PlayMagnification);
			PlayStep = setPlaySetp(2);
			playRate = 2.0;
			startDt = DateTime.Now;
			eventStartPlayPoint = PlayPoint;
		}

		private void radioButton4_CheckedChanged(object sender, EventArgs e)
		{
			PlayMagnification = setPlayMagnification(4);
			mTimer.Interval = TimeSpan.FromMilliseconds(PlayMagnification);
			PlayStep = setPlaySetp(4);
			playRate = 4.0;
			startDt = DateTime.Now;
			eventStartPlayPoint = PlayPoint;
		}

		private void radioButton5_CheckedChanged(object sender, EventArgs e)
		{
			PlayMagnification = setPlayMagnification(8);
			mTimer.Interval = TimeSpan.FromMilliseconds(PlayMagnification);
			PlayStep = setPlaySetp(8);
			playRate = 8.0;
			startDt = DateTime.Now;
			eventStartPlayPoint = PlayPoint;
		}

		/// <summary>
		/// Maps the modes 0, 1, 2, 4 and 8 to their interval; any other mode gives 0.
		/// </summary>
		public double setPlayMagnification(int mode)
		{
			double result = 0.0;
			switch (mode)
			{
				case 0:
					result = Play_Magnificatio_05;
					break;
				case 1:
					result = Play_Magnificatio_1;
					break;
				case 2:
					result = Play_Magnificatio_2;
					break;
				case 4:
					result = Play_Magnificatio_4;
					break;
				case 8:
					result = Play_Magnificatio_8;
					break;
			}
			return result;
		}

		/// <summary>
		/// Same mapping for the step; any other mode gives 0.
		/// </summary>
		public int setPlaySetp(int mode)
		{
			int result = 0;
			switch (mode)
			{
				case 0:
					result = Play_Step_05;
					break;
				case 1:
					result = Play_Step_1;
					break;
				case 2:
					result = Play_Step_2;
					break;
				case 4:
					result = Play_Step_4;
					break;
				case 8:
					result = Play_Step_8;
					break;
			}
			return result;
		}

		private void GPSGraphWindow_FormClosing(object sender, FormClosingEventArgs e)
		{
			button1_Click(null, null);
		}

		/// <summary>
		/// Labels 1, 3, 5 and 7 show log 1, and labels 2, 4, 6 and 8 show log 2. A blank speed
		/// string, as at position 0 or below, leaves the old text. selgpsTrajectory2 has rows only
		/// when setdata added a second lap row, so sellapDataList[1] exists whenever it is read.
		/// </summary>
		public void dispInfo(int PlayPoint, int PlayPoint2)
		{
			if (selgpsTrajectory.Count > 0)
			{
				string[] info = editDispInfo(selgpsTrajectory, PlayPoint, prjData.gpsTrajectory, startGpsData, (String[])sellapDataList[0], prjData.gpsRate, prjData.isExistsFormationLap);
				if (info[0].Length > 0)
				{
					label1.Text = info[0];
					label3.Text = info[1];
					label5.Text = info[2];
					label7.Text = info[3];
				}
			}
			if (selgpsTrajectory2.Count > 0)
			{
				string[] info2 = editDispInfo(selgpsTrajectory2, PlayPoint2, prjData.gpsTrajectory2, startGpsData2, (String[])sellapDataList[1], prjData.gpsRate2, prjData.isExistsFormationLap2);
				if (info2[0].Length > 0)
				{
					label2.Text = info2[0];
					label4.Text = info2[1];
					label6.Text = info2[2];
					label8.Text = info2[3];
				}
			}
		}

		/// <summary>
		/// Sums the distance from the lap start up to CurrentPlayPoint samples, capped at the lap's
		/// length. Each sample adds the previous sample's column 7 divided by 3600 × gpsRate, which
		/// is the distance covered in one sample period at that speed per hour. At gpsRate 10 and
		/// speed 100 that is 100 / 36000 ≈ 0.00278, shown as 5 m after the × 1.852 × 1000 below.
		/// </summary>
		private string[] editDispInfo(ArrayList gpsDataList, int CurrentPlayPoint, ArrayList gpsTrajectory, int startPos, string[] sellapData, int gpsRate, bool isExistsFormationLap)
		{
			string[] previousData = null;
			string[] currentData = null;
			// The distance is summed again from the lap start on every call. If CurrentPlayPoint
			// is 0 or less, previousData stays null and blank strings are returned.
			for (int i = 0; i < CurrentPlayPoint; i++)
			{
				if (gpsDataList.Count <= i)
				{
					break;
				}
				// startPos + i - 1 is the sample before lap sample i in the full trajectory, so
				// step 0 reads the sample just before the lap's first one. This needs startPos to
				// be at least 1.
				previousData = (string[])gpsTrajectory[startPos + i - 1];
				currentData = (string[])gpsDataList[i];
				if (i == 0)
				{
					DPoint dPoint;
					DPoint dPoint2;
					// The track line is used when its start X is nonzero; otherwise the control
					// line is used.
					if (prjData.trackLineInfo.gpsPointStartX != 0.0)
					{
						dPoint = new DPoint(prjData.trackLineInfo.gpsPointStartX, prjData.trackLineInfo.gpsPointStartY);
						dPoint2 = new DPoint(prjData.trackLineInfo.gpsPointEndX, prjData.trackLineInfo.gpsPointEndY);
					}
					else
					{
						dPoint = new DPoint(prjData.controlLineInfo.gpsPointStartX, prjData.controlLineInfo.gpsPointStartY);
						dPoint2 = new DPoint(prjData.controlLineInfo.gpsPointEndX, prjData.controlLineInfo.gpsPointEndY);
					}
					double controlLineCrossDistance = GPSAnalyze.getControlLineCrossDistance(dPoint, dPoint2, previousData, currentData);
					// The first step counts only the part 1 - controlLineCrossDistance of its
					// distance.
					lapDistance = double.Parse(previousData[7]) / (3600 * gpsRate) - double.Parse(previousData[7]) / (3600 * gpsRate) * controlLineCrossDistance;
				}
				else
				{
					lapDistance += double.Parse(previousData[7]) / (3600 * gpsRate);
				}
			}
			string[] info = new string[]
			{
				"",
				"",
				"",
				""
			};
			if (previousData != null)
			{
				info[0] = ((int)(float.Parse(currentData[7]) * 1.852f)).ToString().PadLeft(4) + "km/h";
				info[1] = ((int)Math.Round(lapDistance * 1.852 * 1000.0, 0, MidpointRounding.AwayFromZero)).ToString().PadLeft(6) + "m";
				int nLapadjust = 0;
				// Without a formation lap, the lap number in column 3 is shown one higher.
				if (!isExistsFormationLap)
				{
					nLapadjust = 1;
				}

				info[2] = "LAP:" + (int.Parse(sellapData[3]) + nLapadjust).ToString();
				info[3] = sellapData[6];
			}
			return info;
		}
		/// <summary>
		/// Entry points that move the position from outside. With isDrawTrajectory true, only the
		/// G-sensor line is redrawn.
		/// </summary>
		public void noticePosition2graph(int pos)
		{
			PlayPoint = pos;
			OnChanged(null, null, false);
		}

		public void noticePosition2graph(int pos,bool isDrawTrajectory)
        {
			PlayPoint = pos;
			OnChanged(null, null, isDrawTrajectory);
		}

		/// <summary>
		/// Wired to the speed chart's Load event. Picks the first lap flagged in column 0 of each
		/// output list, keeping the old initLap when none is flagged. It then loads that lap with
		/// setdata and resets the chart to position 0. TickTimer also calls it, after resetting
		/// currentLap to -1, to start over.
		/// </summary>
		private void gpsGraphSpeedChartCtrl21_Load(object sender, EventArgs e)
		{
			if (prjData != null)
			{
				for (int i = 0; i < prjData.lapDataOutputList.Count; i++)
				{
					if (GPSCommon.isTrue(((string[])prjData.lapDataOutputList[i])[0]))
					{
						initLap = i;
						break;
					}
				}
				for (int j = 0; j < prjData.lapDataOutputList2.Count; j++)
				{
					if (GPSCommon.isTrue(((string[])prjData.lapDataOutputList2[j])[0]))
					{
						initLap2 = j;
						break;
					}
				}
				setdata();
				gpsGraphSpeedChartCtrl21.initSpeedCtrl(0, 0);
			}
		}

		/// <summary>
		/// Index 0 jumps to the lap start. Index n jumps to the sample position stored in column 33
		/// + n - 1 of the current lap's sector row, so index 2 reads column 34. Does nothing before
		/// a lap is loaded.
		/// </summary>
		private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (currentLap < 0)
			{
				return;
			}
			if (comboBox1.SelectedIndex > 0)
			{
				int nIndex = comboBox1.SelectedIndex - 1;
				int posTime = int.Parse(((string[])prjData.sectorDataList[currentLap])[33 + nIndex]);
				PlayPoint = posTime;
			}
			else
			{
				PlayPoint = 0;
			}
			OnChanged(null, null, false);
		}

		/// <summary>
		/// Fills the combo with sectorCount names, or with one default entry when sectorCount is 0.
		/// It then selects prjData.startSector, or 0 when that is out of range. Selecting an item
		/// fires comboBox1_SelectedIndexChanged.
		/// </summary>
		public void setStartSecotr(int sectorCount)
		{
			String[] sectorName = {Resources.GPS_LapList_Label_StartSector_SectorName1,
			                       Resources.GPS_LapList_Label_StartSector_SectorName2,
			                       Resources.GPS_LapList_Label_StartSector_SectorName3,
			                       Resources.GPS_LapList_Label_StartSector_SectorName4,
			                       Resources.GPS_LapList_Label_StartSector_SectorName5,
			                       Resources.GPS_LapList_Label_StartSector_SectorName6,
			                       Resources.GPS_LapList_Label_StartSector_SectorName7,
			                       Resources.GPS_LapList_Label_StartSector_SectorName8,
			                       Resources.GPS_LapList_Label_StartSector_SectorName9,
			                       Resources.GPS_LapList_Label_StartSector_SectorName10,
								   Resources.GPS_LapList_Label_StartSector_SectorName11
								   };

			comboBox1.Items.Clear();
			if (sectorCount == 0)
			{
				comboBox1.Items.Add(Resources.GPS_LapList_ComboBox_Default);
			}
			else
			{
				for (int i = 0; i < sectorCount; i++)
				{
					comboBox1.Items.Add(sectorName[i]);
				}
			}

			if (prjData.startSector >= comboBox1.Items.Count)
			{
				comboBox1.SelectedIndex = 0;
			}
			else
			{
				comboBox1.SelectedIndex = prjData.startSector;
			}
		}

		/// <summary>
		/// Disposes the designer's components container along with the form.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The speed chart's Load event leads to the first lap load. The radio
		/// buttons start unchecked, so initWindowResource checking radioButton2 runs that button's
		/// handler.
		/// </summary>
		private void InitializeComponent()
		{
			button1 = new System.Windows.Forms.Button();
			splitContainer1 = new System.Windows.Forms.SplitContainer();
			groupBox1 = new System.Windows.Forms.GroupBox();
			gpsGraphSpeedChartCtrl21 = new GPSLoggerVideoLink3.Controls.GPSGraphSpeedChartCtrl2();
			splitContainer2 = new System.Windows.Forms.SplitContainer();
			groupBox3 = new System.Windows.Forms.GroupBox();
			gpsGraphGSensorCtrl1 = new GPSLoggerVideoLink3.Controls.GPSGraphGSensorCtrl();
			groupBox4 = new System.Windows.Forms.GroupBox();
			panel1 = new System.Windows.Forms.Panel();
			label8 = new System.Windows.Forms.Label();
			label7 = new System.Windows.Forms.Label();
			label6 = new System.Windows.Forms.Label();
			label5 = new System.Windows.Forms.Label();
			label4 = new System.Windows.Forms.Label();
			label3 = new System.Windows.Forms.Label();
			label1 = new System.Windows.Forms.Label();
			label2 = new System.Windows.Forms.Label();
			groupBox2 = new System.Windows.Forms.GroupBox();
			gpsGraphTrackCtrl1 = new GPSLoggerVideoLink3.Controls.GPSGraphTrackCtrl();
			button2 = new System.Windows.Forms.Button();
			radioButton1 = new System.Windows.Forms.RadioButton();
			radioButton2 = new System.Windows.Forms.RadioButton();
			radioButton3 = new System.Windows.Forms.RadioButton();
			radioButton4 = new System.Windows.Forms.RadioButton();
			radioButton5 = new System.Windows.Forms.RadioButton();
			comboBox1 = new System.Windows.Forms.ComboBox();
			label9 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(splitContainer1)).BeginInit();
			splitContainer1.Panel1.SuspendLayout();
			splitContainer1.Panel2.SuspendLayout();
			splitContainer1.SuspendLayout();
			groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(splitContainer2)).BeginInit();
			splitContainer2.Panel1.SuspendLayout();
			splitContainer2.Panel2.SuspendLayout();
			splitContainer2.SuspendLayout();
			groupBox3.SuspendLayout();
			groupBox4.SuspendLayout();
			panel1.SuspendLayout();
			groupBox2.SuspendLayout();
			SuspendLayout();
			// 
			// button1
			// 
			button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			button1.Location = new System.Drawing.Point(758, 4);
			button1.Name = "button1";
			button1.Size = new System.Drawing.Size(75, 23);
			button1.TabIndex = 0;
			button1.Text = "button1";
			button1.UseVisualStyleBackColor = true;
			button1.Click += new System.EventHandler(button1_Click);
			// 
			// splitContainer1
			// 
			splitContainer1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			splitContainer1.BackColor = System.Drawing.Color.Transparent;
			splitContainer1.ForeColor = System.Drawing.Color.White;
			splitContainer1.Location = new System.Drawing.Point(0, 30);
			splitContainer1.Name = "splitContainer1";
			splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
			// 
			// splitContainer1.Panel1
			// 
			splitContainer1.Panel1.BackColor = System.Drawing.Color.Transparent;
			splitContainer1.Panel1.Controls.Add(groupBox1);
			// 
			// splitContainer1.Panel2
			// 
			splitContainer1.Panel2.Controls.Add(splitContainer2);
			splitContainer1.Size = new System.Drawing.Size(846, 578);
			splitContainer1.SplitterDistance = 275;
			splitContainer1.TabIndex = 1;
			// 
			// groupBox1
			// 
			groupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			groupBox1.Controls.Add(this.gpsGraphSpeedChartCtrl21);
			groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			groupBox1.ForeColor = System.Drawing.Color.Orange;
			groupBox1.Location = new System.Drawing.Point(4, 3);
			groupBox1.Name = "groupBox1";
			groupBox1.Size = new System.Drawing.Size(838, 269);
			groupBox1.TabIndex = 1;
			groupBox1.TabStop = false;
			groupBox1.Text = "groupBox1";
			// 
			// gpsGraphSpeedChartCtrl21
			// 
			gpsGraphSpeedChartCtrl21.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			gpsGraphSpeedChartCtrl21.BackColor = System.Drawing.Color.Transparent;
			this.gpsGraphSpeedChartCtrl21.Location = new System.Drawing.Point(6, 11);
			this.gpsGraphSpeedChartCtrl21.Name = "gpsGraphSpeedChartCtrl21";
			this.gpsGraphSpeedChartCtrl21.Size = new System.Drawing.Size(825, 251);
			this.gpsGraphSpeedChartCtrl21.TabIndex = 1;
			this.gpsGraphSpeedChartCtrl21.Load += new System.EventHandler(this.gpsGraphSpeedChartCtrl21_Load);
			// 
			// splitContainer2
			// 
			splitContainer2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			splitContainer2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			splitContainer2.Location = new System.Drawing.Point(0, 0);
			splitContainer2.Name = "splitContainer2";
			// 
			// splitContainer2.Panel1
			// 
			splitContainer2.Panel1.Controls.Add(groupBox3);
			// 
			// splitContainer2.Panel2
			// 
			splitContainer2.Panel2.Controls.Add(groupBox4);
			splitContainer2.Panel2.Controls.Add(groupBox2);
			splitContainer2.Size = new System.Drawing.Size(846, 296);
			splitContainer2.SplitterDistance = 282;
			splitContainer2.TabIndex = 0;
			// 
			// groupBox3
			// 
			groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			groupBox3.Controls.Add(gpsGraphGSensorCtrl1);
			groupBox3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			groupBox3.ForeColor = System.Drawing.Color.Orange;
			groupBox3.Location = new System.Drawing.Point(3, 3);
			groupBox3.Name = "groupBox3";
			groupBox3.Size = new System.Drawing.Size(275, 288);
			groupBox3.TabIndex = 1;
			groupBox3.TabStop = false;
			groupBox3.Text = "groupBox3";
			// 
			// gpsGraphGSensorCtrl1
			// 
			gpsGraphGSensorCtrl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			gpsGraphGSensorCtrl1.BackColor = System.Drawing.Color.Transparent;
			gpsGraphGSensorCtrl1.Font = new System.Drawing.Font("MS UI Gothic", 9F);
			gpsGraphGSensorCtrl1.ForeColor = System.Drawing.SystemColors.ControlText;
			gpsGraphGSensorCtrl1.Location = new System.Drawing.Point(10, 21);
			gpsGraphGSensorCtrl1.Margin = new System.Windows.Forms.Padding(4);
			gpsGraphGSensorCtrl1.Name = "gpsGraphGSensorCtrl1";
			gpsGraphGSensorCtrl1.Size = new System.Drawing.Size(258, 260);
			gpsGraphGSensorCtrl1.TabIndex = 0;
			gpsGraphGSensorCtrl1.Load += new System.EventHandler(gpsGraphGSensorCtrl1_Load);
			// 
			// groupBox4
			// 
			groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			groupBox4.Controls.Add(panel1);
			groupBox4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			groupBox4.ForeColor = System.Drawing.Color.Orange;
			groupBox4.Location = new System.Drawing.Point(3, 220);
			groupBox4.Name = "groupBox4";
			groupBox4.Size = new System.Drawing.Size(552, 71);
			groupBox4.TabIndex = 2;
			groupBox4.TabStop = false;
			groupBox4.Text = "groupBox4";
			// 
			// panel1
			// 
			panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			panel1.BackColor = System.Drawing.Color.White;
			panel1.Controls.Add(label8);
			panel1.Controls.Add(label7);
			panel1.Controls.Add(label6);
			panel1.Controls.Add(label5);
			panel1.Controls.Add(label4);
			panel1.Controls.Add(label3);
			panel1.Controls.Add(label1);
			panel1.Controls.Add(label2);
			panel1.Location = new System.Drawing.Point(8, 20);
			panel1.Name = "panel1";
			panel1.Size = new System.Drawing.Size(537, 44);
			panel1.TabIndex = 2;
			// 
			// label8
			// 
			label8.AutoSize = true;
			label8.ForeColor = System.Drawing.Color.Green;
			label8.Location = new System.Drawing.Point(218, 25);
			label8.Name = "label8";
			label8.Size = new System.Drawing.Size(65, 15);
			label8.TabIndex = 7;
			label8.Text = "LAPTIME";
			// 
			// label7
			// 
			label7.AutoSize = true;
			label7.ForeColor = System.Drawing.Color.Red;
			label7.Location = new System.Drawing.Point(218, 4);
			label7.Name = "label7";
			label7.Size = new System.Drawing.Size(65, 15);
			label7.TabIndex = 6;
			label7.Text = "LAPTIME";
			// 
			// label6
			// 
			label6.AutoSize = true;
			label6.ForeColor = System.Drawing.Color.Green;
			label6.Location = new System.Drawing.Point(153, 25);
			label6.Name = "label6";
			label6.Size = new System.Drawing.Size(32, 15);
			label6.TabIndex = 5;
			label6.Text = "LAP";
			// 
			// label5
			// 
			label5.AutoSize = true;
			label5.ForeColor = System.Drawing.Color.Red;
			label5.Location = new System.Drawing.Point(153, 4);
			label5.Name = "label5";
			label5.Size = new System.Drawing.Size(32, 15);
			label5.TabIndex = 4;
			label5.Text = "LAP";
			// 
			// label4
			// 
			label4.AutoSize = true;
			label4.ForeColor = System.Drawing.Color.Green;
			label4.Location = new System.Drawing.Point(73, 25);
			label4.Name = "label4";
			label4.Size = new System.Drawing.Size(74, 15);
			label4.TabIndex = 3;
			label4.Text = "DISTANCE";
			// 
			// label3
			// 
			label3.AutoSize = true;
			label3.ForeColor = System.Drawing.Color.Red;
			label3.Location = new System.Drawing.Point(73, 4);
			label3.Name = "label3";
			label3.Size = new System.Drawing.Size(74, 15);
			label3.TabIndex = 2;
			label3.Text = "DISTANCE";
			// 
			// label1
			// 
			label1.AutoSize = true;
			label1.ForeColor = System.Drawing.Color.Red;
			label1.Location = new System.Drawing.Point(3, 4);
			label1.Name = "label1";
			label1.Size = new System.Drawing.Size(53, 15);
			label1.TabIndex = 0;
			label1.Text = "SPEED";
			// 
			// label2
			// 
			label2.AutoSize = true;
			label2.ForeColor = System.Drawing.Color.Green;
			label2.Location = new System.Drawing.Point(3, 25);
			label2.Name = "label2";
			label2.Size = new System.Drawing.Size(53, 15);
			label2.TabIndex = 1;
			label2.Text = "SPEED";
			// 
			// groupBox2
			// 
			groupBox2.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			groupBox2.Controls.Add(gpsGraphTrackCtrl1);
			groupBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			groupBox2.ForeColor = System.Drawing.Color.Orange;
			groupBox2.Location = new System.Drawing.Point(3, 3);
			groupBox2.Name = "groupBox2";
			groupBox2.Size = new System.Drawing.Size(552, 211);
			groupBox2.TabIndex = 1;
			groupBox2.TabStop = false;
			groupBox2.Text = "groupBox2";
			// 
			// gpsGraphTrackCtrl1
			// 
			gpsGraphTrackCtrl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			gpsGraphTrackCtrl1.AutoSize = true;
			gpsGraphTrackCtrl1.BackColor = System.Drawing.Color.Transparent;
			gpsGraphTrackCtrl1.Font = new System.Drawing.Font("MS UI Gothic", 9F);
			gpsGraphTrackCtrl1.ForeColor = System.Drawing.SystemColors.ControlText;
			gpsGraphTrackCtrl1.Location = new System.Drawing.Point(8, 22);
			gpsGraphTrackCtrl1.Margin = new System.Windows.Forms.Padding(4);
			gpsGraphTrackCtrl1.Name = "gpsGraphTrackCtrl1";
			gpsGraphTrackCtrl1.Size = new System.Drawing.Size(537, 182);
			gpsGraphTrackCtrl1.TabIndex = 0;
			// 
			// button2
			// 
			button2.Image = Resources.start;
			button2.Location = new System.Drawing.Point(4, 4);
			button2.Name = "button2";
			button2.Size = new System.Drawing.Size(75, 23);
			button2.TabIndex = 2;
			button2.UseVisualStyleBackColor = true;
			button2.Click += new System.EventHandler(button2_Click);
			// 
			// radioButton1
			// 
			radioButton1.AutoSize = true;
			radioButton1.BackColor = System.Drawing.Color.Transparent;
			radioButton1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			radioButton1.ForeColor = System.Drawing.Color.Orange;
			radioButton1.Location = new System.Drawing.Point(85, 7);
			radioButton1.Name = "radioButton1";
			radioButton1.Size = new System.Drawing.Size(37, 19);
			radioButton1.TabIndex = 3;
			radioButton1.TabStop = true;
			radioButton1.Text = "/2";
			radioButton1.UseVisualStyleBackColor = false;
			radioButton1.CheckedChanged += new System.EventHandler(this.radioButton1_CheckedChanged);
			// 
			// radioButton2
			// 
			radioButton2.AutoSize = true;
			radioButton2.BackColor = System.Drawing.Color.Transparent;
			radioButton2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			radioButton2.ForeColor = System.Drawing.Color.Orange;
			radioButton2.Location = new System.Drawing.Point(126, 7);
			radioButton2.Name = "radioButton2";
			radioButton2.Size = new System.Drawing.Size(40, 19);
			radioButton2.TabIndex = 4;
			radioButton2.TabStop = true;
			radioButton2.Text = "x1";
			radioButton2.UseVisualStyleBackColor = false;
			radioButton2.CheckedChanged += new System.EventHandler(this.radioButton2_CheckedChanged);
			// 
			// radioButton3
			// 
			radioButton3.AutoSize = true;
			radioButton3.BackColor = System.Drawing.Color.Transparent;
			radioButton3.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			radioButton3.ForeColor = System.Drawing.Color.Orange;
			radioButton3.Location = new System.Drawing.Point(167, 7);
			radioButton3.Name = "radioButton3";
			radioButton3.Size = new System.Drawing.Size(40, 19);
			radioButton3.TabIndex = 5;
			radioButton3.TabStop = true;
			radioButton3.Text = "x2";
			radioButton3.UseVisualStyleBackColor = false;
			radioButton3.CheckedChanged += new System.EventHandler(this.radioButton3_CheckedChanged);
			// 
			// radioButton4
			// 
			radioButton4.AutoSize = true;
			radioButton4.BackColor = System.Drawing.Color.Transparent;
			radioButton4.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			radioButton4.ForeColor = System.Drawing.Color.Orange;
			radioButton4.Location = new System.Drawing.Point(208, 7);
			radioButton4.Name = "radioButton4";
			radioButton4.Size = new System.Drawing.Size(40, 19);
			radioButton4.TabIndex = 6;
			radioButton4.TabStop = true;
			radioButton4.Text = "x4";
			radioButton4.UseVisualStyleBackColor = false;
			radioButton4.CheckedChanged += new System.EventHandler(this.radioButton4_CheckedChanged);
			// 
			// radioButton5
			// 
			radioButton5.AutoSize = true;
			radioButton5.BackColor = System.Drawing.Color.Transparent;
			radioButton5.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold);
			radioButton5.ForeColor = System.Drawing.Color.Orange;
			radioButton5.Location = new System.Drawing.Point(249, 7);
			radioButton5.Name = "radioButton5";
			radioButton5.Size = new System.Drawing.Size(40, 19);
			radioButton5.TabIndex = 7;
			radioButton5.TabStop = true;
			radioButton5.Text = "x8";
			radioButton5.UseVisualStyleBackColor = false;
			radioButton5.CheckedChanged += new System.EventHandler(this.radioButton5_CheckedChanged);
			// 
			// comboBox1
			// 
			comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			comboBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			comboBox1.FormattingEnabled = true;
			comboBox1.Location = new System.Drawing.Point(407, 6);
			comboBox1.Name = "comboBox1";
			comboBox1.Size = new System.Drawing.Size(121, 23);
			comboBox1.TabIndex = 8;
			comboBox1.SelectedIndexChanged += new System.EventHandler(comboBox1_SelectedIndexChanged);
			// 
			// label9
			// 
			label9.AutoSize = true;
			label9.BackColor = System.Drawing.Color.Transparent;
			label9.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			label9.ForeColor = System.Drawing.Color.Orange;
			label9.Location = new System.Drawing.Point(307, 9);
			label9.Name = "label9";
			label9.Size = new System.Drawing.Size(47, 15);
			label9.TabIndex = 9;
			label9.Text = "label9";
			// 
			// GPSGraphWindow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = global::GPSLoggerVideoLink3.Properties.Resources.carbon;
			this.ClientSize = new System.Drawing.Size(845, 609);
			this.Controls.Add(label9);
			this.Controls.Add(comboBox1);
			this.Controls.Add(radioButton5);
			this.Controls.Add(radioButton4);
			this.Controls.Add(radioButton3);
			this.Controls.Add(radioButton2);
			this.Controls.Add(radioButton1);
			this.Controls.Add(button2);
			this.Controls.Add(splitContainer1);
			this.Controls.Add(button1);
			this.MinimumSize = new System.Drawing.Size(756, 546);
			this.Name = "GPSGraphWindow";
			this.ShowIcon = false;
			this.Text = "GPSGraphWindow";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.GPSGraphWindow_FormClosing);
			this.Load += new System.EventHandler(this.GPSGraphWindow_Load);
			splitContainer1.Panel1.ResumeLayout(false);
			splitContainer1.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(splitContainer1)).EndInit();
			splitContainer1.ResumeLayout(false);
			groupBox1.ResumeLayout(false);
			splitContainer2.Panel1.ResumeLayout(false);
			splitContainer2.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(splitContainer2)).EndInit();
			splitContainer2.ResumeLayout(false);
			groupBox3.ResumeLayout(false);
			groupBox4.ResumeLayout(false);
			panel1.ResumeLayout(false);
			panel1.PerformLayout();
			groupBox2.ResumeLayout(false);
			groupBox2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

	}
}
