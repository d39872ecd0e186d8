using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using GPSLoggerVideoLink3.Data;

namespace GPSLoggerVideoLink3.Controls
{
    /// <summary>
    /// The track view of the graph window: the two selected laps (lap 1 red, lap 2 green) from
    /// their map pixels (fields 13 and 14), scaled into the control by the bounds the window
    /// sets, with a mark at each lap's current sample.
    /// </summary>
    public class GPSGraphTrackCtrl : UserControl
    {
        public ProjectData prjData;
        public ArrayList selgpsTrajectory = new ArrayList();
        public ArrayList selgpsTrajectory2 = new ArrayList();
        public ArrayList sellapDataList = new ArrayList();
        public int wPlayPoint;
        public int drawMaxX;
        public int drawMaxY;
        public int drawMinX;
        public int drawMinY;
        /// <summary>
        /// Half the spans of the bounds; the centre of the drawing is drawMin + bDrawCentor.
        /// </summary>
        public int bDrawCentorX;
        public int bDrawCentorY;
        /// <summary>
        /// The sample of each lap that is marked.
        /// </summary>
        public int markPoint;
        public int markPoint2;

        private const int MARGIN = 10;

        public GPSGraphTrackCtrl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            BackColor = Color.White;
        }

        /// <summary>
        /// Marks sample p1 of lap 1 and p2 of lap 2 and redraws.
        /// </summary>
        public void drawGpsMapData(int p1, int p2)
        {
            markPoint = p1;
            markPoint2 = p2;
            Invalidate();
        }

        /// <summary>
        /// The control pixel of a map pixel.
        /// </summary>
        private PointF getViewPoint(int mapX, int mapY)
        {
            double scale = Math.Min((double)(Width - 2 * MARGIN) / Math.Max(1, drawMaxX - drawMinX), (double)(Height - 2 * MARGIN) / Math.Max(1, drawMaxY - drawMinY));
            return new PointF((float)(Width / 2 + (mapX - drawMinX - bDrawCentorX) * scale), (float)(Height / 2 + (mapY - drawMinY - bDrawCentorY) * scale));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (drawMaxX < drawMinX)
            {
                return;
            }
            drawLap(e.Graphics, selgpsTrajectory, markPoint, Color.Red);
            drawLap(e.Graphics, selgpsTrajectory2, markPoint2, Color.Green);
        }

        private void drawLap(Graphics g, ArrayList lap, int mark, Color color)
        {
            if (lap.Count == 0)
            {
                return;
            }
            using (Pen pen = new Pen(color, 2))
            {
                PointF previous = PointF.Empty;
                bool hasPrevious = false;
                foreach (string[] data in lap)
                {
                    if (data[13] == null || data[14] == null)
                    {
                        continue;
                    }
                    PointF point = getViewPoint(int.Parse(data[13]), int.Parse(data[14]));
                    if (hasPrevious)
                    {
                        g.DrawLine(pen, previous, point);
                    }
                    previous = point;
                    hasPrevious = true;
                }
            }
            string[] marked = (string[])lap[Math.Max(0, Math.Min(mark, lap.Count - 1))];
            if (marked[13] != null && marked[14] != null)
            {
                PointF point = getViewPoint(int.Parse(marked[13]), int.Parse(marked[14]));
                using (Brush brush = new SolidBrush(color))
                {
                    g.FillEllipse(brush, point.X - 5, point.Y - 5, 10, 10);
                }
                g.DrawEllipse(Pens.Black, point.X - 5, point.Y - 5, 10, 10);
            }
        }
    }
}
