using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using GPSLoggerVideoLink3.Data;

namespace GPSLoggerVideoLink3.Controls
{
    /// <summary>
    /// The G-G plot of the graph window: rings every 0.5 G and a point per lap at its current
    /// sample (lap 1 red, lap 2 green), lateral G across and longitudinal G up. With a trail it
    /// also draws the lap's points from its start to the current sample.
    /// </summary>
    public class GPSGraphGSensorCtrl : UserControl
    {
        public ProjectData prjData;
        public ArrayList selgpsTrajectory = new ArrayList();
        public ArrayList selgpsTrajectory2 = new ArrayList();
        public ArrayList sellapDataList = new ArrayList();
        public int wPlayPoint;
        /// <summary>
        /// The sample of each lap that is shown, and whether the trail up to it is drawn.
        /// </summary>
        public int markPoint;
        public int markPoint2;
        public bool isDrawTrajectory;

        /// <summary>
        /// The G at the outer ring.
        /// </summary>
        public const double MAX_G = 2.0;
        private const double GRAVITY = 9.80665;
        private const double KNOT_TO_MS = 1852.0 / 3600.0;

        public GPSGraphGSensorCtrl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
            BackColor = Color.White;
        }

        public void darwLine(int p1, int p2)
        {
            darwLine(p1, p2, false);
        }

        public void darwLine(int p1, int p2, bool isDrawTrajectory)
        {
            markPoint = p1;
            markPoint2 = p2;
            this.isDrawTrajectory = isDrawTrajectory;
            Invalidate();
        }

        /// <summary>
        /// The G of sample index of a lap at gpsRate samples a second: X lateral (speed times the
        /// change of heading, field 8, positive to the right), Y longitudinal (change of speed,
        /// field 7 in knots). The first sample, having no sample before it, gives 0.
        /// </summary>
        public static PointF getGForce(ArrayList lap, int index, int gpsRate)
        {
            if (index <= 0 || index >= lap.Count || gpsRate <= 0)
            {
                return PointF.Empty;
            }
            string[] previous = (string[])lap[index - 1];
            string[] current = (string[])lap[index];
            double speed0 = parse(previous[7]) * KNOT_TO_MS;
            double speed1 = parse(current[7]) * KNOT_TO_MS;
            double longitudinal = (speed1 - speed0) * gpsRate / GRAVITY;
            double turn = parse(current[8]) - parse(previous[8]);
            // The heading runs round 0/360, so the change is taken the short way.
            turn = ((turn % 360) + 540) % 360 - 180;
            double lateral = speed1 * (turn * Math.PI / 180.0) * gpsRate / GRAVITY;
            return new PointF((float)lateral, (float)longitudinal);
        }

        private static double parse(string text)
        {
            double value;
            double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            float radius = Math.Min(Width, Height) / 2f - 10;
            if (radius <= 0)
            {
                return;
            }
            PointF centre = new PointF(Width / 2f, Height / 2f);
            for (int ring = 1; ring <= (int)(MAX_G / 0.5); ring++)
            {
                float r = (float)(radius * ring * 0.5 / MAX_G);
                g.DrawEllipse(Pens.LightGray, centre.X - r, centre.Y - r, 2 * r, 2 * r);
            }
            g.DrawLine(Pens.Gray, centre.X - radius, centre.Y, centre.X + radius, centre.Y);
            g.DrawLine(Pens.Gray, centre.X, centre.Y - radius, centre.X, centre.Y + radius);
            if (prjData == null)
            {
                return;
            }
            drawLap(g, selgpsTrajectory, markPoint, prjData.gpsRate, Color.Red, centre, radius);
            drawLap(g, selgpsTrajectory2, markPoint2, prjData.gpsRate2, Color.Green, centre, radius);
        }

        private void drawLap(Graphics g, ArrayList lap, int mark, int gpsRate, Color color, PointF centre, float radius)
        {
            if (lap.Count == 0)
            {
                return;
            }
            mark = Math.Max(0, Math.Min(mark, lap.Count - 1));
            using (Brush brush = new SolidBrush(color))
            {
                if (isDrawTrajectory)
                {
                    for (int i = 1; i < mark; i++)
                    {
                        PointF trail = getViewPoint(getGForce(lap, i, gpsRate), centre, radius);
                        g.FillEllipse(brush, trail.X - 1, trail.Y - 1, 3, 3);
                    }
                }
                PointF point = getViewPoint(getGForce(lap, mark, gpsRate), centre, radius);
                g.FillEllipse(brush, point.X - 5, point.Y - 5, 10, 10);
            }
        }

        private static PointF getViewPoint(PointF force, PointF centre, float radius)
        {
            float x = (float)Math.Max(-MAX_G, Math.Min(MAX_G, force.X));
            float y = (float)Math.Max(-MAX_G, Math.Min(MAX_G, force.Y));
            return new PointF(centre.X + (float)(x / MAX_G) * radius, centre.Y - (float)(y / MAX_G) * radius);
        }
    }
}
