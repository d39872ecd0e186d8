/*
 * Draws a speed chart comparing two GPS sample tracks in a WinForms picture box, against distance
 * in metres or against sample count. setSelectedDataLists takes the tracks and lap records. From
 * them it computes the totals, the view size and the metre-to-sample mappings that all later
 * drawing depends on. initSpeedCtrl is the single redraw path: it rebuilds the chart table through
 * GetData, centres a window of ViewSize rows on the play position and plots both series. Zoom
 * buttons, the mouse wheel, resizing and the mode switch all change shared fields (zoom, ViewSize,
 * isDistance) and then call initSpeedCtrl. A click maps the chart position back to a sample index
 * and raises Changed.
 */
namespace GPSLoggerVideoLink3.Controls
{
    using GPSLoggerVideoLink3.Data;
    using GPSLoggerVideoLink3.Properties;
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    public class GPSGraphSpeedChartCtrl2 : UserControl
    {
        /// <summary>
        /// Lap records as string arrays; only fields 9 and 10 of the first entries are read, in
        /// GetData.
        /// </summary>
        private ArrayList sellapDataList = new ArrayList();
        /// <summary>
        /// Samples of the first track as string arrays; field 7, scaled by 1.852 to km/h, is the
        /// speed used for every distance and plot value.
        /// </summary>
        private ArrayList selgpsTrajectory = new ArrayList();
        private ArrayList selgpsTrajectory2 = new ArrayList();
        
        private IContainer components;
        public GPSLoggerVideoLink3.Data.ProjectData prjData;
        /// <summary>
        /// Length in whole metres of the longer of the two tracks, set in setSelectedDataLists.
        /// </summary>
        private int totalDistance;
        /// <summary>
        /// Sample count of the longer track; used as the row range in time mode.
        /// </summary>
        private int totalTime;
        /// <summary>
        /// For each metre of track 1, the index of the sample covering it (distance mode), or the
        /// identity mapping (time mode).
        /// </summary>
        private int[] gpsMappingList;
        private int[] gpsMappingList2;
        private int narrowCount = 0;
        /// <summary>
        /// First row of the table shown in the plot window; periodEnd is exclusive.
        /// </summary>
        private int periodStart;
        private int periodEnd;
        public int RowMax; //処理終了point
        public int RowMin = 5; //処理開始point
        public int ViewSize; //表示範囲
        /// <summary>
        /// Samples per second of each track, as the 3600 * rate divisors treat it when turning km/h
        /// into distance per sample.
        /// </summary>
        public int gpsRate1 = 5;
        public int gpsRate2 = 5;
        /// <summary>
        /// Sample index of the play position on track 1, used by every redraw and updated by a
        /// chart click.
        /// </summary>
        public int wPlayPoint = 0;
        public int wPlayPoint2 = 0;
        private decimal maxLength;
        /// <summary>
        /// Speed mapped to the top edge of the plot; it must be positive before a redraw, because
        /// every y coordinate divides by it.
        /// </summary>
        public float maxSpeed = 0f;
        /// <summary>
        /// Percentages of RowMax shown at zoom levels 0 to 6, chosen in setViewSize; a higher level
        /// shows fewer rows.
        /// </summary>
        public const int zoom_Percent_0 = 100; // 100
        public const int zoom_Percent_1 = 80;
        public const int zoom_Percent_2 = 50;
        public const int zoom_Percent_3 = 40;
        public const int zoom_Percent_4 = 20;
        public const int zoom_Percent_5 = 10;
        public const int zoom_Percent_6 = 5;
        /// <summary>
        /// Current zoom level, kept between zoomMin and zoomMax by the buttons and the wheel.
        /// </summary>
        public int zoom = 0;
        public int zoomMax = 6;
        public int zoomMin = 0;
        public DataSet Speedds;
        private ArrayList selgpsDataList=new ArrayList();
        private RadioButton graphTypeRadioButtonDistance;
        private RadioButton graphTypeRadioButtonTime;
        private Button button7;
        private Button button6;
        private PictureBox pictureBox1;
        private Label label2;
        private Label labelMaxSpeed;
        private Label labelMinSpeed;
        /// <summary>
        /// True plots one row per metre, false plots one row per sample of track 1.
        /// </summary>
        public bool isDistance = true;

        public event ChangeEventHandler Changed;

        public GPSGraphSpeedChartCtrl2()
        {
            // The wheel handler only receives events while the control has focus, which
            // pictureBox1_MouseEnter provides.
            this.MouseWheel += GPSGraphSpeedChartCtrl2_MouseWheel;
            this.InitializeComponent();
            // Replace the designer placeholder texts with localized resource strings.
            this.graphTypeRadioButtonDistance.Text = Resources.GPS_Graph_Radio_Distance;
            this.graphTypeRadioButtonTime.Text = Resources.GPS_Graph_Radio_Time;
        }


        private void pictureBox1_Paint(object sender, PaintEventArgs e)
        {

        }

        /// <summary>
        /// Raises Changed for any subscriber; pictureBox1_MouseClick uses it to report a new
        /// wPlayPoint.
        /// </summary>
        protected void OnChange(EventArgs e)
        {
            if (this.Changed != null)
            {
                this.Changed(this, e);
            }
        }

        /// <summary>
        /// Must run after gpsRate1, gpsRate2 and isDistance are set, since totals, RowMax, ViewSize
        /// and both mappings are computed from them here, once; the mode switch calls it again for
        /// that reason.
        /// </summary>
        public void setSelectedDataLists(ArrayList gpsTrajectory1, ArrayList gpsTrajectory2, ArrayList lapDataList)
        {
            this.selgpsTrajectory = gpsTrajectory1;
            this.selgpsTrajectory2 = gpsTrajectory2;
            this.sellapDataList = lapDataList;
            float total1 = 0;
            float total2 = 0;
            for (int i = 0; i < selgpsTrajectory.Count; i++)
            {
                string[] item = (string[])selgpsTrajectory[i];
                // Metres covered by one sample: km/h times 1000 divided by 3600 seconds times
                // samples per second. At 36 km/h and rate 5 that is 36*1000/18000 = 2 m.
                total1 += float.Parse(item[7]) * 1.852f * 1000 / (3600 * this.gpsRate1);
            }
            for (int i = 0; i < selgpsTrajectory2.Count; i++)
            {
                string[] item = (string[])selgpsTrajectory2[i];
                total2 += float.Parse(item[7]) * 1.852f*1000 / (3600 * this.gpsRate2);
            }
            // The longer track sets the distance axis, so the shorter one simply ends early on the
            // chart.
            if (total1 > total2)
            {
                this.totalDistance = (int)total1;
            }
            else
            {
                this.totalDistance = (int)total2;
            }
            int count1 = selgpsTrajectory.Count;
            int count2 = selgpsTrajectory2.Count;
            if(count1 > count2)
            {
                totalTime = count1;
            }
            else
            {
                totalTime = count2;
            }

            
            // Resets the view to the whole track, which matches zoom level 0 of setViewSize.
            if (isDistance)
            {
                this.RowMax = this.totalDistance;
                this.ViewSize = this.totalDistance;
            }
            else
            {
                this.RowMax = this.totalTime;
                this.ViewSize = this.totalTime;
            }
            
            // Each mapping uses its own track's length, so the two arrays can differ in size.
            this.gpsMappingList = getMappingList((int)total1, selgpsTrajectory, gpsRate1);
            this.gpsMappingList2 = getMappingList((int)total2, selgpsTrajectory2, gpsRate2);
            this.maxLength = this.getMaxLength();
        }

        /// <summary>
        /// Builds the lookup from chart row to sample index. In distance mode, entry i is the first
        /// sample whose running distance reaches metre i. With 2 m per sample: metres 0 and 1 map
        /// to sample 0, metres 2 and 3 map to sample 1. In time mode each row is its own sample.
        /// </summary>
        private int[] getMappingList(int totalDistance, ArrayList selgpsTrajectory,int rate)
        {
            int[] list = null;
            float total = 0;
            int index = -1;
            if (isDistance)
            {
                list = new int[totalDistance];
                for (int i = 0; i < totalDistance; i++)
                {
                    if (selgpsTrajectory.Count >= index)
                    {
                        // The current sample still covers metre i, so it is reused without parsing
                        // again.
                        if (total > i) list[i] = index;
                        else
                        {
                            // Advance from the next unread sample, adding its metres until the
                            // running total reaches i; entries never reached keep the array
                            // default 0.
                            for (int j = index + 1; j < selgpsTrajectory.Count; j++)
                            {
                                string[] item = (string[])selgpsTrajectory[j];
                                total += float.Parse(item[7]) * 1.852f * 1000 / (3600 * rate);
                                if (i <= (int)total)
                                {
                                    list[i] = j;
                                    index = j;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        list[i] = selgpsTrajectory.Count - 1;
                    }

                }
            }
            else
            {
                // In time mode a row is a sample, so the mapping is the identity.
                list = new int[selgpsTrajectory.Count];
                for(int i = 0; i < selgpsTrajectory.Count; i++)
                {
                    list[i] = i;
                }
            }
            return list;
        }
        
        /// <summary>
        /// Builds a one-table DataSet with a row per metre (distance mode) or per track-1 sample
        /// (time mode). Columns 1 and 2 are the speeds of the two tracks. Columns 3 and 4 are
        /// non-null only on the play-position rows. Column 5 is maxSpeed. currentPos receives the
        /// index of the row carrying the track-1 marker. DrawSPoint, DrawEPoint and PlayPoint2 in
        /// time mode play no part in the result.
        /// </summary>
        private DataSet GetData(int PlayPoint,int PlayPoint2, int DrawSPoint,int DrawEPoint,ref int currentPos)
        {
            DataSet ds = new DataSet();
            DataTable table = new DataTable();
            table.Columns.Add("距離", System.Type.GetType("System.String"));
            table.Columns.Add("速度1", System.Type.GetType("System.Double"));
            table.Columns.Add("速度2", System.Type.GetType("System.Double"));
            table.Columns.Add("速度ポイント1", System.Type.GetType("System.Double"));
            table.Columns.Add("速度ポイント2", System.Type.GetType("System.Double"));
            table.Columns.Add("速度ポイント", System.Type.GetType("System.Double"));
            table.Columns.Add("速度ポイント2データ位置", System.Type.GetType("System.Double"));
            ds.Tables.Add(table);

            DataRow row;
            // One row per lap record, so at most four lap records can be read here.
            int[,] ZoomPar = new int[4, 2];
            for (int j = 0; j < sellapDataList.Count; j++)
            {
                string[] record = (string[])sellapDataList[j];
                ZoomPar[j, 0] = int.Parse(record[9]);
                ZoomPar[j, 1] = int.Parse(record[10]);
            }

            // Distance mode: for each metre, each track's speed is that of the sample covering it,
            // so speeds form flat steps that the correction region below smooths.
            if (this.isDistance)
            {
                int trackIndex=0;
                int trackIndex2=0;

                float total = 0;
                float total2 = 0;
                float before = 0;
                float before2 = 0;
                narrowCount = 0;

                bool findPlayPoint = false;
                bool findPlayPoint2 = false;
                ArrayList rows = new ArrayList();

                for (int i = 0; i < totalDistance; i++)
                {
                    // Reads samples only while the running total has not passed metre i. When one
                    // sample spans several metres, the later metres keep the same speed in before.
                    for (int j = trackIndex; j < selgpsTrajectory.Count && total <= i; j++)
                    {
                        before = float.Parse(((string[])selgpsTrajectory[j])[7])*1.852f;
                        total += before * 1000 / (3600 * gpsRate1);
                        if (i <= (int)total)
                        {
                            trackIndex = j+1;
                            break;
                        }
                    }

                    for (int j = trackIndex2; j < selgpsTrajectory2.Count && total2 <= i; j++)
                    {
                        before2 = float.Parse(((string[])selgpsTrajectory2[j])[7]) * 1.852f;
                        total2 += before2 * 1000 / (3600 * gpsRate2);

                        if (i <= (int)total2)
                        {
                            trackIndex2 = j+1;
                            break;
                        }
                    }

                    // Slots 3 and 4 use -1 for no marker; they become DBNull when copied into the
                    // table.
                    double[] content = new double[] { 0, 0, 0, -1, -1, 0};
                    content[0] = i;
                    content[1] = Math.Round(before,1);
                    content[2] = Math.Round(before2, 1);
                    // getChartPoint turns the sample index into a metre row; only the first
                    // matching row is marked.
                    if (i == getChartPoint(PlayPoint) && !findPlayPoint)
                    {
                        content[3] = Math.Round(before, 1);
                        findPlayPoint = true;
                        // rows.Count before the Add is this row's zero-based index, as in time
                        // mode.
                        currentPos = rows.Count;
                    }
                    // Track 2 is marked only when it has samples, so an empty second track
                    // produces no green marker.
                    if (i == getChartPointSub(PlayPoint2) && selgpsTrajectory2.Count > 0 && !findPlayPoint2)
                    {
                        content[4] = Math.Round(before2, 1);
                        findPlayPoint2 = true;
                    }

                    content[5] = maxSpeed;
                    rows.Add(content);
                }

                #region データ補正

                // Replaces each flat run of equal speeds with a straight line to the next
                // different value. For 10, 10, 10, 16: i=0, j=3, step 2, so rows 1 and 2 become 12
                // and 14. A run that lasts to the end has no next value and stays flat.
                for (int i = 0; i < rows.Count; i++)
                {
                    double line0 = ((double[])rows[i])[1];
                    for (int j = i+1; j < rows.Count; j++)
                    {
                        double[] rows2 = (double[])rows[j];
                        if (line0 != rows2[1])
                        {
                            if (j - i == 1) break;
                            double diff  = rows2[1] - line0;
                            bool up = true;
                            if (rows2[1] < line0)
                            {
                                diff = line0 - rows2[1];
                                up = false;
                            }

                            double incept = diff / (j - i);
                            double inclination = incept;
                            for (int k = i+1; k < j; k++)
                            {
                                if (up)
                                {
                                    ((double[])rows[k])[1] = ((double[])rows[k])[1] + inclination;
                                }
                                else
                                {
                                    ((double[])rows[k])[1] = ((double[])rows[k])[1] - inclination;
                                }
                                // A marked row follows its interpolated speed so the marker dot
                                // stays on the line.
                                if (((double[])rows[k])[3] != -1)
                                {
                                    ((double[])rows[k])[3] = ((double[])rows[k])[1];
                                }
                                inclination = inclination + incept;
                            }

                            // Continue from the row that ended the run; the loop's i++ lands on j.
                            i = j - 1;
                            break;
                        }
                    }
                }

                // The same straight-line correction for track 2, in column 2, keeping the marker
                // in column 4 on the line.
                for (int i = 0; i < rows.Count; i++)
                {
                    double line0 = ((double[])rows[i])[2];
                    for (int j = i + 1; j < rows.Count; j++)
                    {
                        double[] rows2 = (double[])rows[j];
                        if (line0 != rows2[2])
                        {
                            if (j - i == 1) break;
                            double diff = rows2[2] - line0;
                            bool up = true;
                            if (rows2[2] < line0)
                            {
                                diff = line0 - rows2[2];
                                up = false;
                            }

                            double incept = diff / (j - i);
                            double inclination = incept;
                            for (int k = i + 1; k < j; k++)
                            {
                                if (up)
                                {
                                    ((double[])rows[k])[2] = ((double[])rows[k])[2] + inclination;
                                }
                                else
                                {
                                    ((double[])rows[k])[2] = ((double[])rows[k])[2] - inclination;
                                }
                                if (((double[])rows[k])[4] != -1)
                                {
                                    ((double[])rows[k])[4] = ((double[])rows[k])[2];
                                }
                                inclination = inclination + incept;
                            }

                            i = j - 1;
                            break;
                        }
                    }
                }
                #endregion

                // DataSetに反映
                for(int i = 0; i < rows.Count; i++)
                {
                    // Column 0 is a string column, so the metre number is stored as text.
                    double[] content = (double[])rows[i];
                    row = ds.Tables[0].NewRow();
                    for (int j = 0; j < content.Length; j++)
                    {
                        // Marker slots still at -1 are left unset, so they stay DBNull, which is
                        // how initSpeedCtrl tells marked rows apart.
                        if ((j != 3 && j!=4) || content[j] != -1)
                            row[j] = content[j];
                    }
                    ds.Tables[0].Rows.Add(row);
                }

                if(narrowCount != 0)
                {
                    if(this.RowMax != narrowCount)
                    {
                        this.RowMax = narrowCount;
                        this.ViewSize = narrowCount;
                    }
                }
            }
            else
            {
                // Time mode: one row per sample of track 1. Track 2 is resampled so that each row
                // shows the track-2 speed at the same distance track 1 has reached.
                bool loop1 = false;
                bool loop2 = false;
                decimal metres;
                decimal total = 0;
                decimal total2 = 0;
                int index = 0;
                int index2 = 0;
                int backupPlayPoint = PlayPoint;
                int cur = 0;

                float before = 0;
                float before2 = 0;
                float sampleSpeed2 = 0;
                bool find = false;
                // A series takes part only when field 10 of its lap record is non-zero. With fewer
                // than two lap records both flags stay false, and the do-while emits a single row
                // holding only distance 0 and maxSpeed.
                if (ZoomPar[0, 1] != 0)
                {
                    loop1 = true;
                }
                if (ZoomPar[1, 1] != 0)
                {
                    loop2 = true;
                }
                do
                {
                    if (loop1)
                    {
                        // Track 1 ends once every sample has a row. If it is the shorter track,
                        // track 2 stops with it.
                        if (index >= selgpsTrajectory.Count)
                        {
                            loop1 = false;
                            if (selgpsTrajectory.Count < selgpsTrajectory2.Count)
                                loop2 = false;

                        }
                    }
                    // Track 2 stops once index passes the length of the longer track.
                    if (loop2)
                    {
                        if (selgpsTrajectory.Count < selgpsTrajectory2.Count)
                        {
                            if (index > selgpsTrajectory2.Count)
                            {
                                loop2 = false;
                            }
                        }
                        else
                        {
                            if (index > selgpsTrajectory.Count)
                            {
                                loop2 = false;
                            }
                        }
                    }

                    if (loop1)
                    {
                        before = float.Parse(((string[])selgpsTrajectory[index])[7]) * 1.852f;
                        // Running distance of track 1 in km; decimal keeps the sum from drifting
                        // over long tracks.
                        total += (decimal)(before / (3600 * this.gpsRate1));

                    }

                    // Advances track 2 from its last position, consuming samples only while its
                    // running distance plus the next sample stays within track 1's distance.
                    if (loop2)
                    {
                        for (int i = index2; i < selgpsTrajectory2.Count; i++)
                        {
                            index2 = i;
                            sampleSpeed2 = float.Parse(((string[])selgpsTrajectory2[i])[7]) * 1.852f;
                            // The first sample of track 2 is always taken, so the series starts at
                            // its first speed.
                            if (index2 == 0)
                            {
                                total2 += (decimal)(sampleSpeed2 / (3600 * this.gpsRate2));
                                before2 = sampleSpeed2;
                                index2 = 1;
                                if (index2 == backupPlayPoint)
                                {
                                    find = true;
                                }
                                break;
                            }
                            else
                            {
                                // When track 2 is at least as long, the next sample is held back
                                // if it would carry track 2 past track 1; otherwise it is consumed
                                // and the loop goes on.
                                if (selgpsTrajectory.Count <= selgpsTrajectory2.Count)
                                {
                                    if (total < total2 + (decimal)(sampleSpeed2 / (3600 * this.gpsRate2)))
                                    {
                                        if (index2 == backupPlayPoint && backupPlayPoint == selgpsTrajectory2.Count - 1)
                                        {
                                            find = true;
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        total2 += (decimal)(sampleSpeed2 / (3600 * this.gpsRate2));
                                        before2 = sampleSpeed2;
                                        if (index2 == backupPlayPoint || (index2 == backupPlayPoint && backupPlayPoint == selgpsTrajectory2.Count - 1))
                                            find = true;
                                    }

                                }
                                else
                                {
                                    // When track 2 is already ahead of track 1, the speed of its
                                    // current sample is shown without adding its distance.
                                    if (total < total2)
                                    {
                                        before2 = sampleSpeed2;
                                        find = true;
                                        break;
                                    }
                                    if (total < total2 + (decimal)(sampleSpeed2 / (3600 * this.gpsRate2)))
                                    {
                                        if (index2 == backupPlayPoint && backupPlayPoint == selgpsTrajectory2.Count - 1)
                                            find = true;
                                        break;
                                    }
                                    else
                                    {
                                        total2 += (decimal)(sampleSpeed2 / (3600 * this.gpsRate2));
                                        before2 = sampleSpeed2;
                                        if (index2 == backupPlayPoint || (index2 == backupPlayPoint && backupPlayPoint == selgpsTrajectory2.Count - 1))
                                            find = true;
                                    }

                                }

                            }
                        }
                    }


                    // Every iteration adds one row, even after a series has stopped, so the table
                    // can run past the shorter track.
                    row = ds.Tables[0].NewRow();
                    if (loop1)
                    {
                        row[1] = Math.Round(before, 1);
                        // The track-1 marker goes on the row whose sample index equals PlayPoint,
                        // and currentPos records that row's index.
                        if (cur == backupPlayPoint)
                        {
                            row[3] = Math.Round(before, 1);
                            currentPos = ds.Tables[0].Rows.Count;
                        }
                        else if (cur <= backupPlayPoint)
                        {
                            // If PlayPoint lies beyond the last sample, the marker falls on the
                            // last row of track 1.
                            if (cur == selgpsTrajectory.Count - 1)
                            {
                                row[3] = Math.Round(before, 1);
                                currentPos = ds.Tables[0].Rows.Count;
                            }
                        }

                    }
                    // Column 2 follows the resampled track-2 speed. The marker goes where find was
                    // set, or on the last track-2 row when the play point is beyond it.
                    if (loop2)
                    {
                        if (selgpsTrajectory.Count <= selgpsTrajectory2.Count)
                        {
                            row[2] = Math.Round(before2, 1);
                            if (find)
                            {
                                row[4] = Math.Round(before2, 1);
                                find = false;
                            }
                            else if (index2 == selgpsTrajectory2.Count - 1 && backupPlayPoint >= selgpsTrajectory2.Count - 1)
                            {
                                row[4] = Math.Round(before2, 1);
                                find = false;
                            }
                        }
                        else
                        {
                            // When track 1 is the longer track, track-2 values are written only
                            // for rows within track 1's length.
                            if (cur <= selgpsTrajectory.Count - 1)
                            {
                                row[2] = Math.Round(before2, 1);
                                if (find)
                                {
                                    row[4] = Math.Round(before2, 1);
                                    find = false;
                                }
                                else if (cur == selgpsTrajectory.Count - 1 && backupPlayPoint >= selgpsTrajectory2.Count - 1)
                                {
                                    row[4] = Math.Round(before2, 1);
                                    find = false;
                                }
                            }
                        }
                    }

                    // Column 0 holds track 1's distance, converted from km to whole metres.
                    metres = total;
                    metres *= 1000;
                    metres = Math.Floor(metres);
                    row[0] = metres;
                    row[5] = maxSpeed;
                    ds.Tables[0].Rows.Add(row);

                    index++;
                    cur++;
                } while (loop1 || loop2);
            }

            return ds;
        }



        /// <summary>
        /// Redraws the whole chart into a new bitmap. It draws the grid, rebuilds the table, picks
        /// the visible row window around the play position, labels the x axis and draws both series
        /// with their markers.
        /// </summary>
        public void initSpeedCtrl(int PlayPoint,int PlayPoint2)
        {
            // Plot corners with a 30 px margin: bottom-left origin, bottom-right, top-left.
            Point point = new Point(30, this.pictureBox1.Height - 30);
            Point point2 = new Point(this.pictureBox1.Width - 30, this.pictureBox1.Height - 30);
            Point point3 = new Point(30, 30);

            this.labelMaxSpeed.Text = this.maxSpeed.ToString();

            // A zero-sized picture box cannot hold a bitmap, so the redraw stops; labelMaxSpeed is
            // still updated above.
            if (((this.pictureBox1.Width == 0) || (this.pictureBox1.Height == 0)))
            {
                return;
            }
            // The bitmap of the previous redraw is released before a new one takes its place.
            if (this.pictureBox1.Image != null)
            {
                this.pictureBox1.Image.Dispose();
            }
            this.pictureBox1.Image = new Bitmap(this.pictureBox1.Width, this.pictureBox1.Height);
            Graphics graphics = Graphics.FromImage(this.pictureBox1.Image);
            Pen pen = new Pen(Color.LightGray);
            graphics.DrawLine(pen, point, point2);
            graphics.DrawLine(pen, point, point3);

            int plotHeight = point.Y - point3.Y;
            // Integer pixel step between the 16 horizontal lines; a 137 px box gives a 77 px plot
            // and a step of 4.
            int gridStep = plotHeight / 16;

            for (int i = 1; i <= 16; i++)
            {
                graphics.DrawLine(pen, point.X, point.Y - (gridStep * i), point2.X, point2.Y - (gridStep * i));
            }

            Pen PlayPen = new Pen(Color.Red);
            Pen MovePen = new Pen(Color.Green);
            int cur = 0;
            // Every redraw rebuilds the table, so changes to maxSpeed, isDistance or the play
            // point show at once.
            DataSet set = this.GetData(PlayPoint, PlayPoint2, zoom_Percent_0, 300, ref cur);
            // Centre a window of ViewSize rows on the play row, then clamp it into the table. With
            // ViewSize 400, current row 900 and 1000 rows, 700..1100 shifts to 600..1000. With
            // current row 50 and ViewSize 200, the window becomes 0..200, then shrinks to the row
            // count if that is smaller.
            this.periodStart = cur - (this.ViewSize / 2);
            this.periodEnd = cur + (this.ViewSize / 2);
            if (this.periodStart < 0)
            {
                this.periodStart = 0;
                this.periodEnd = this.ViewSize;
                if (this.periodEnd > set.Tables[0].Rows.Count)
                {
                    this.periodEnd = set.Tables[0].Rows.Count;
                }
            }
            if (this.periodEnd > set.Tables[0].Rows.Count)
            {
                this.periodStart = set.Tables[0].Rows.Count - this.ViewSize;
                this.periodEnd = set.Tables[0].Rows.Count;
                if (this.periodStart < 0)
                {
                    this.periodStart = 0;
                }
            }

            int plotWidth = point2.X - point.X;
            // zoom_Percent_5 (10) is used here as the number of vertical grid divisions.
            gridStep = plotWidth / zoom_Percent_5;
            Font font = new Font("MS UI Gothic", 8f, FontStyle.Regular);
            Brush brush = new SolidBrush(Color.Black);
            for (int i = 1; i <= zoom_Percent_5; i++)
            {
                graphics.DrawLine(pen, point.X + (gridStep * i), point.Y, point3.X + (gridStep * i), point3.Y);

                if (isDistance)
                {
                    // In distance mode a row is a metre, so the label is the row number at that
                    // grid line.
                    string dTime = ((int)(periodStart + (this.ViewSize / 10f * i))).ToString();
                    graphics.DrawString(dTime + "m", font, brush, (float)((point.X + (gridStep * i)) - zoom_Percent_5), (float)(point.Y + 6));
                }
                else
                {
                    // Rows are samples in time mode, so the row is divided by gpsRate1.
                    TimeSpan ts = new TimeSpan(0, 0, (int)((periodStart + (this.ViewSize / 10f * i)) / gpsRate1));
                    // Example: periodStart 0, ViewSize 3000, gpsRate1 5: the first line is row
                    // 300, 60 s, shown as 00:01:00.
                    string dTime = (ts).ToString(@"hh\:mm\:ss");
                    graphics.DrawString(dTime, font, brush, (float)((point.X + (gridStep * i)) - 15), (float)(point.Y + 6));
                }
            }
            font.Dispose();
            brush.Dispose();

            int chartBeforeX = 0;
            int chartBeforeY = 0;
            int chartBefore2X = 0;
            int chartBefore2Y = 0;
            int drawIndex = 0;

            // Rows with no track-1 speed are skipped and draw nothing.
            for (int i = this.periodStart; i < this.periodEnd; i++)
            {
                object[] cells = set.Tables[0].Rows[i].ItemArray;
                if (!System.DBNull.Value.Equals(cells[1]))
                {
                    double speed1 = (double)cells[1];
                    double speed2 = 0.0;
                    if (!System.DBNull.Value.Equals(cells[2]))
                    {
                        speed2 = (double)cells[2];
                    }

                    // The first row of the window only sets the starting point at the left edge;
                    // drawing begins with the next row.
                    if (i == this.periodStart)
                    {
                        chartBeforeX = point.X;
                        chartBeforeY = point.Y - (int)((plotHeight * speed1) / this.maxSpeed);
                        if (!System.DBNull.Value.Equals(cells[1]))
                        {
                            chartBefore2X = point.X;
                            chartBefore2Y = point.Y - (int)((plotHeight * speed2) / this.maxSpeed);
                        }
                        continue;
                    }
                    // Speed scales linearly to height: 150 km/h with maxSpeed 300 on a 77 px plot
                    // sits 38 px above the baseline.
                    int chartY = point.Y - (int)((plotHeight * speed1) / this.maxSpeed);
                    // drawIndex counts the rows drawn so far, so the window's rows spread across
                    // the full plot width.
                    int chartX = point.X + (int)(((float)plotWidth * drawIndex) / ViewSize);

                    int chartY2 = 0;
                    int chartX2 = 0;
                    if (!System.DBNull.Value.Equals(cells[2]))
                    {
                        chartY2 = point.Y - (int)((plotHeight * speed2) / this.maxSpeed);
                        chartX2 = point.X + (int)(((float)plotWidth * drawIndex) / ViewSize);
                    }
                    drawIndex++;
                    graphics.DrawLine(PlayPen, chartBeforeX, chartBeforeY, chartX, chartY);
                    // A non-null column 3 marks the play row: a vertical black line across the
                    // plot and a red dot on track 1.
                    if (!System.DBNull.Value.Equals(cells[3]))
                    {
                        Pen pen3 = new Pen(Color.Black);
                        graphics.DrawLine(pen3, chartX, point.Y, chartX, point3.Y);
                        pen3.Dispose();
                        graphics.FillEllipse(Brushes.Red, chartX - 4, chartY - 4, 8, 8);
                    }
                    // Track 2 is drawn in green only on rows with a value, joining to its last
                    // drawn point.
                    if (!System.DBNull.Value.Equals(cells[2]))
                    {
                        graphics.DrawLine(MovePen, chartBefore2X, chartBefore2Y, chartX2, chartY2);
                        if (!System.DBNull.Value.Equals(cells[4]))
                        {
                            graphics.FillEllipse(Brushes.Green, chartX2 - 4, chartY2 - 4, 8, 8);
                        }
                    }
                    // Each segment starts where the previous one ended.
                    chartBeforeX = chartX;
                    chartBeforeY = chartY;
                    if (!System.DBNull.Value.Equals(cells[2]))
                    {
                        chartBefore2X = chartX2;
                        chartBefore2Y = chartY2;
                    }
                }
            }

            PlayPen.Dispose();
            MovePen.Dispose();
            pen.Dispose();
            graphics.Dispose();
        }

        /// <summary>
        /// Returns the rows visible at a zoom level, as that level's percentage of RowMax: RowMax
        /// 2000 at level 2 (50%) gives 1000. The result is 0 when track 1 is empty or the level is
        /// outside 0 to 6.
        /// </summary>
        public int setViewSize(int zoom)
        {
            int rate=0;
            if(this.selgpsTrajectory.Count >0)
            {
                switch (zoom)
                {
                    case 0:
                        rate = zoom_Percent_0;
                        break;
                    case 1:
                        rate= zoom_Percent_1;
                        break;
                    case 2:
                        rate = zoom_Percent_2;
                        break;
                    case 3:
                        rate = zoom_Percent_3;
                        break;
                    case 4:
                        rate = zoom_Percent_4;
                        break;
                    case 5:
                        rate = zoom_Percent_5;
                        break;
                    case 6:
                        rate = zoom_Percent_6;
                        break;
                }
            }
            return (this.RowMax * rate) / 100;
        }

        private void GPSGraphSpeedChartCtrl2_Load(object sender, EventArgs e)
        {
            this.initSpeedCtrl(wPlayPoint,wPlayPoint2);
        }

        /// <summary>
        /// Reverse of gpsMappingList: returns the last row before the mapping passes gpsPoint. For
        /// [0,0,1,1,2], sample 1 gives row 3 and sample 0 gives row 1. The result is 0 when no pair
        /// brackets the sample, including the last mapped sample.
        /// </summary>
        private int getChartPoint(int gpsPoint)
        {
            for (int i = 0; i < gpsMappingList.Length - 1; i++)
            {
                if (gpsMappingList[i] <= gpsPoint && gpsMappingList[i + 1] > gpsPoint)
                {
                    return i;
                }
            }
            return 0;
        }
        /// <summary>
        /// The same reverse lookup over track 2's mapping, used for the green marker.
        /// </summary>
        private int getChartPointSub(int gpsPoint)
        {
            for (int i = 0; i < gpsMappingList2.Length - 1; i++)
            {
                if (gpsMappingList2[i] <= gpsPoint && gpsMappingList2[i + 1] > gpsPoint)
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Track 1's length in whole metres, summed in decimal like the time-mode distance column.
        /// </summary>
        public decimal getMaxLength()
        {
            decimal total = 0;
            float before;
            for (int i = 0; i < selgpsTrajectory.Count; i++)
            {
                before = float.Parse(((string[])selgpsTrajectory[i])[7]) * 1.852f;
                total += (decimal)(before / (3600 * this.gpsRate1));
            }

            total *= 1000;
            total = Math.Floor(total);
            return total;
        }

        /// <summary>
        /// The "+" button: zooms in one level, up to zoomMax, then redraws even when the level did
        /// not change.
        /// </summary>
        private void button6_Click(object sender, EventArgs e)
        {
            if (zoom < zoomMax)
            {
                zoom++;
            }
            ViewSize = setViewSize(zoom);
            initSpeedCtrl(wPlayPoint,wPlayPoint2);
        }

        /// <summary>
        /// The "-" button: zooms out one level, down to zoomMin, then redraws.
        /// </summary>
        private void button7_Click(object sender, EventArgs e)
        {
            if (zoom > zoomMin)
            {
                zoom--;
            }
            ViewSize = setViewSize(zoom);
            initSpeedCtrl(wPlayPoint,wPlayPoint2);
        }

        /// <summary>
        /// Wheel forward zooms in, backward zooms out; the chart redraws only when the level
        /// actually changes.
        /// </summary>
        private void GPSGraphSpeedChartCtrl2_MouseWheel(object sender, MouseEventArgs e)
        {
            if (e.Delta > 0)
            {
                if (zoom < zoomMax)
                {
                    zoom++;
                    ViewSize = setViewSize(zoom);
                    initSpeedCtrl(wPlayPoint,wPlayPoint2);
                }
            }
            else
            {
                if (zoom > zoomMin)
                {
                    zoom--;
                    ViewSize = setViewSize(zoom);
                    initSpeedCtrl(wPlayPoint,wPlayPoint2);
                }
            }
        }

        private void pictureBox1_MouseEnter(object sender, EventArgs e)
        {
            // Focus is needed for the control to receive MouseWheel events.
            this.Focus();
        }

        /// <summary>
        /// Turns a click inside the plot into a sample index. The click fraction of the width
        /// selects a row in the current window, and gpsMappingList maps that row to wPlayPoint.
        /// With window 200..600, a click at mid-width gives row 400. Changed is raised for every
        /// click, inside the plot or not; the chart itself is not redrawn here.
        /// </summary>
        private void pictureBox1_MouseClick(object sender, MouseEventArgs e)
        {
            Point point = new Point(30, this.pictureBox1.Height - 30);
            Point point2 = new Point(this.pictureBox1.Width - 30, this.pictureBox1.Height - 30);
            Point point3 = new Point(30, 30);

            if (e.X > point.X && e.X < point2.X && e.Y > point3.Y && e.Y < point2.Y)
            {
                int plotWidth = point2.X - point.X;
                float clickRate = (float)(e.X - point.X) / plotWidth;
                int row = this.periodStart + ((int)((this.periodEnd - this.periodStart) * clickRate));
                if (this.gpsMappingList.Length > row)
                {
                    this.wPlayPoint = this.gpsMappingList[row];
                }
            }
            OnChange(e);
        }

        /// <summary>
        /// Only the distance button is wired; checking the time button unchecks it, which fires
        /// this handler too. Totals and mappings depend on the mode, so they are rebuilt before the
        /// redraw, and the zoom returns to the full view.
        /// </summary>
        private void graphTypeRadioButtonDistance_CheckedChanged(object sender, EventArgs e)
        {
            if (this.graphTypeRadioButtonDistance.Checked)
            {
                isDistance = true;
            }
            else
            {
                isDistance = false;
            }
            zoom = this.zoomMin;
            setSelectedDataLists(this.selgpsTrajectory, this.selgpsTrajectory2, this.sellapDataList);
            initSpeedCtrl(wPlayPoint, wPlayPoint2);
        }

        private void pictureBox1_SizeChanged(object sender, EventArgs e)
        {
            // The picture box is anchored on all sides, so resizing the control resizes it and
            // triggers this redraw at the new size.
            this.initSpeedCtrl(wPlayPoint, wPlayPoint2);
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Designer layout: button6 is "+", button7 is "-". The picture box fills the area below
        /// the buttons and carries the size, click and mouse-enter handlers. The labels show the
        /// km/h unit, the maxSpeed value at the top and 0 at the bottom.
        /// </summary>
        private void InitializeComponent()
        {
            this.graphTypeRadioButtonDistance = new RadioButton();
            this.graphTypeRadioButtonTime = new RadioButton();
            this.button7 = new Button();
            this.button6 = new Button();
            this.pictureBox1 = new PictureBox();
            this.label2 = new Label();
            this.labelMaxSpeed = new Label();
            this.labelMinSpeed = new Label();
            ((ISupportInitialize)(this.pictureBox1)).BeginInit();
            base.SuspendLayout();
            // 
            // graphTypeRadioButtonDistance
            // 
            this.graphTypeRadioButtonDistance.AutoSize = true;
            this.graphTypeRadioButtonDistance.Checked = true;
            this.graphTypeRadioButtonDistance.Font = new Font("MS UI Gothic", 9f, FontStyle.Bold, GraphicsUnit.Point, 128);
            this.graphTypeRadioButtonDistance.ForeColor = Color.Orange;
            this.graphTypeRadioButtonDistance.Location = new Point(58, 6);
            this.graphTypeRadioButtonDistance.Name = "graphTypeRadioButtonDistance";
            this.graphTypeRadioButtonDistance.Size = new Size(100, 16);
            this.graphTypeRadioButtonDistance.TabIndex = 19;
            this.graphTypeRadioButtonDistance.TabStop = true;
            this.graphTypeRadioButtonDistance.Text = "radioButton2";
            this.graphTypeRadioButtonDistance.UseVisualStyleBackColor = true;
            this.graphTypeRadioButtonDistance.CheckedChanged += new EventHandler(this.graphTypeRadioButtonDistance_CheckedChanged);
            // 
            // graphTypeRadioButtonTime
            // 
            this.graphTypeRadioButtonTime.AutoSize = true;
            this.graphTypeRadioButtonTime.Font = new Font("MS UI Gothic", 9f, FontStyle.Bold, GraphicsUnit.Point, 128);
            this.graphTypeRadioButtonTime.ForeColor = Color.Orange;
            this.graphTypeRadioButtonTime.Location = new Point(135, 6);
            this.graphTypeRadioButtonTime.Name = "graphTypeRadioButtonTime";
            this.graphTypeRadioButtonTime.Size = new Size(100, 16);
            this.graphTypeRadioButtonTime.TabIndex = 18;
            this.graphTypeRadioButtonTime.Text = "radioButton1";
            this.graphTypeRadioButtonTime.UseVisualStyleBackColor = true;
            // 
            // button7
            // 
            this.button7.ForeColor = Color.Black;
            this.button7.Location = new Point(29, 3);
            this.button7.Name = "button7";
            this.button7.Size = new Size(23, 23);
            this.button7.TabIndex = 17;
            this.button7.Text = "-";
            this.button7.UseVisualStyleBackColor = true;
            this.button7.Click += new EventHandler(this.button7_Click);
            // 
            // button6
            // 
            this.button6.ForeColor = Color.Black;
            this.button6.Location = new Point(0, 3);
            this.button6.Name = "button6";
            this.button6.Size = new Size(23, 23);
            this.button6.TabIndex = 16;
            this.button6.Text = "+";
            this.button6.UseVisualStyleBackColor = true;
            this.button6.Click += new EventHandler(this.button6_Click);
            // 
            // pictureBox1
            // 
            this.pictureBox1.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) 
            | AnchorStyles.Left) 
            | AnchorStyles.Right)));
            this.pictureBox1.BackColor = Color.White;
            this.pictureBox1.Location = new Point(0, 28);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(433, 137);
            this.pictureBox1.TabIndex = 21;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.SizeChanged += new EventHandler(this.pictureBox1_SizeChanged);
            this.pictureBox1.MouseClick += new MouseEventHandler(this.pictureBox1_MouseClick);
            this.pictureBox1.MouseEnter += new EventHandler(this.pictureBox1_MouseEnter);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.BackColor = Color.White;
            this.label2.Font = new Font("MS UI Gothic", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 128);
            this.label2.ForeColor = Color.Black;
            this.label2.Location = new Point(2, 37);
            this.label2.Name = "label2";
            this.label2.Size = new Size(30, 11);
            this.label2.TabIndex = 22;
            this.label2.Text = "km/h";
            // 
            // labelMaxSpeed
            // 
            this.labelMaxSpeed.AutoSize = true;
            this.labelMaxSpeed.BackColor = Color.White;
            this.labelMaxSpeed.Font = new Font("MS UI Gothic", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 128);
            this.labelMaxSpeed.ForeColor = Color.Black;
            this.labelMaxSpeed.Location = new Point(3, 51);
            this.labelMaxSpeed.Name = "labelMaxSpeed";
            this.labelMaxSpeed.Size = new Size(23, 11);
            this.labelMaxSpeed.TabIndex = 23;
            this.labelMaxSpeed.Text = "300";
            // 
            // labelMinSpeed
            // 
            this.labelMinSpeed.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
            this.labelMinSpeed.AutoSize = true;
            this.labelMinSpeed.BackColor = Color.White;
            this.labelMinSpeed.Font = new Font("MS UI Gothic", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 128);
            this.labelMinSpeed.ForeColor = Color.Black;
            this.labelMinSpeed.Location = new Point(12, 139);
            this.labelMinSpeed.Name = "labelMinSpeed";
            this.labelMinSpeed.Size = new Size(11, 11);
            this.labelMinSpeed.TabIndex = 24;
            this.labelMinSpeed.Text = "0";
            // 
            // GPSGraphSpeedChartCtrl2
            // 
            base.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.Transparent;
            base.Controls.Add(this.labelMinSpeed);
            base.Controls.Add(this.labelMaxSpeed);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.graphTypeRadioButtonTime);
            base.Controls.Add(this.pictureBox1);
            base.Controls.Add(this.graphTypeRadioButtonDistance);
            base.Controls.Add(this.button7);
            base.Controls.Add(this.button6);
            this.Name = "GPSGraphSpeedChartCtrl2";
            base.Size = new Size(433, 165);
            this.Load += new EventHandler(this.GPSGraphSpeedChartCtrl2_Load);
            ((ISupportInitialize)(this.pictureBox1)).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();

        }

        public delegate void SelectedPlayPointEventHandler(object sender, string e);
    }
}
