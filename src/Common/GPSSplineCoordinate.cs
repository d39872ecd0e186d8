/*
 * Fits a parametric natural cubic spline through a list of XY points and evaluates it. maketable2
 * turns the points into a parameter running from 0 to 1 by chord length, then builds one table for
 * X and one for Y against it. spline2 then gives the point at any parameter value from those
 * tables. Both calls must use the same instance and point count, because num bounds every loop and
 * the work arrays h and d are kept between calls.
 */
using System;
using System.Windows.Forms;
using GPSLoggerVideoLink3.Data;

namespace GPSLoggerVideoLink3.Common
{
    class GPSSplineCoordinate
    {
        private int num = 0;
        //微分
        private double[] h;
        private double[] d = null;
        
        /// <summary>
        /// 座標（XY）制御
        /// </summary>
        /// <param name="n">ポイント数</param>
        public GPSSplineCoordinate(int n)
        {
            this.num = n;
        }
        /// <summary>
        /// スプライン曲線 微分の元となるマーカー配列作成
        /// </summary>
        /// <param name="p"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="a"></param>
        /// <param name="b"></param>
        public void maketable2(ref double[] p, double[] x, double[] y, ref double[] a, ref double[] b)
        {
            // Example: points (0,0), (3,4) and (3,10) have chord lengths 5 and 6, so p becomes 0,
            // 5/11 and 1.
            p[0] = 0;
            for (int i = 1; i < this.num; i++)
            {
                double dx = x[i] - x[i - 1];
                double dy = y[i] - y[i - 1];
                p[i] = p[i - 1] + Math.Sqrt(dx * dx + dy * dy);
            }
            for (int i = 1; i < this.num; i++)
            {
                p[i] /= p[this.num - 1];
            }

            // Each coordinate gets its own table against p: a for X and b for Y.
            maketable(p, x, ref a);
            maketable(p, y, ref b);
        }
        /// <summary>
        /// Solves the tridiagonal system of the natural spline by forward elimination and back
        /// substitution. spline's formula uses z as one sixth of the second derivative at each
        /// knot, with both ends fixed at 0. At least three points are needed, since x[2] and d[2]
        /// are read. Zero-width intervals, from repeated points, use the plain y difference and
        /// skip the division.
        /// </summary>
        private void maketable(double[] x, double[] y, ref double[] z)
        {
            double t = 0;

            if (this.h == null)
            {
                this.h = new double[this.num];
                for (int i = 0; i < this.num; i++)
                {
                    h[i] = 0;
                }
            }

            if (this.d == null)
            {
                this.d = new double[this.num];
                for (int i = 0; i < this.num; i++)
                {
                    d[i] = 0;
                }
            }
            z[0] = 0;
            z[this.num - 1] = 0;

            for (int i = 0; i < this.num - 1; i++)
            {
                this.h[i] = x[i + 1] - x[i];
                if (this.h[i] == 0)
                {
                    this.d[i + 1] = y[i + 1] - y[i];
                }
                else
                {
                    this.d[i + 1] = (y[i + 1] - y[i]) / this.h[i];
                }
            }

            z[1] = this.d[2] - this.d[1] - this.h[0] * z[0];
            this.d[1] = 2 * (x[2] - x[0]);

            // Forward elimination: d is overwritten with the pivots and z with the reduced
            // right-hand side.
            for (int i = 1; i < this.num - 2; i++)
            {
                if (this.d[i] == 0)
                {
                    t = this.h[i];
                }
                else
                {
                    t = this.h[i] / this.d[i];
                }
                z[i + 1] = this.d[i + 2] - this.d[i + 1] - z[i] * t;
                this.d[i + 1] = 2 * (x[i + 2] - x[i]) - this.h[i] * t;
            }

            z[this.num - 2] -= this.h[this.num - 2] * z[this.num - 1];
            for (int i = this.num - 2; i > 0; i--)
            {
                if (this.d[i] == 0)
                {
                    z[i] = z[i] - this.h[i] * z[i + 1];
                }
                else
                {
                    z[i] = (z[i] - this.h[i] * z[i + 1]) / this.d[i];
                }
            }

        }

        /// <summary>
        /// spline2
        /// </summary>
        /// <param name="t">開始位置></param>
        /// <param name="px"></param>
        /// <param name="py"></param>
        /// <param name="p"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="a"></param>
        /// <param name="b"></param>
        public void spline2(double t, ref double px, ref double py, double[] p, double[] x, double[] y, double[] a, double[] b)
        {
            px = this.spline(t, p, x, a);
            py = this.spline(t, p, y, b);
        }

        /// <summary>
        /// スプライン曲線 内挿点補間
        /// </summary>
        /// <param name="t"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        private double spline(double t, double[] x, double[] y, double[] z)
        {
            // A binary search finds the first knot not below t, then steps back one so that x[i]
            // to x[i+1] holds t. Example: knots 0, 0.5 and 1 with t 0.7 give i = 1 and u = 0.2. A
            // t outside the knots uses the first or last interval.
            int i = 0, j = 0, k = 0;
            double h, u;
            j = this.num - 1;

            while (i < j)
            {
                k = (i + j) / 2;
                if (x[k] < t)
                {
                    i = k + 1;
                }
                else
                {
                    j = k;
                }
            }
            if (i > 0)
            {
                i--;
            }
            h = x[i + 1] - x[i];
            u = t - x[i];
            if (h == 0)
            {
                return y[i];
            }
            else
            {
                // The cubic in u is y[i] + b*u + 3*z[i]*u^2 + (z[i+1]-z[i])/h*u^3, where b is the
                // slope less h*(2*z[i]+z[i+1]).
                return (((z[i + 1] - z[i]) * u / h + z[i] * 3) * u + ((y[i + 1] - y[i]) / h - (z[i] * 2 + z[i + 1]) * h)) * u + y[i];
            }
        }
    }
}
