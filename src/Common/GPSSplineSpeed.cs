/*
 * Natural cubic spline through values y given at ascending positions x. It is built once with
 * maketable and then evaluated with spline at any position. The work arrays are kept on the
 * instance and sized by the point count given to the constructor, so x, y and z must all have that
 * length.
 */
using System.Windows.Forms;
using GPSLoggerVideoLink3.Data;

namespace GPSLoggerVideoLink3.Common
{
    /// <summary>
    /// 出展：陸上競技ロードレースにおける快走動作の運動学的特性
    /// </summary>
    class GPSSplineSpeed
    {
        private int num = 0;
        //微分
        private double[] h;
        private double[] d = null;

        /// <summary>
        /// 速度制御
        /// </summary>
        /// <param name="n">ポイント数</param>
        public GPSSplineSpeed(int n)
        {
            this.num = n;
        }

        /// <summary>
        /// スプライン曲線 微分の元となるマーカー配列作成
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        public void maketable(double[] x, double[] y, ref double[] z)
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
            // Both end values are 0, the natural spline condition. spline uses z as one sixth of
            // the second derivative at each knot.
            z[0] = 0;
            z[this.num - 1] = 0;

            for (int i = 0; i < this.num - 1; i++)
            {
                this.h[i] = x[i + 1] - x[i];
                // Points sharing an x get slope 0 here and a zero z in back substitution, so they
                // add no curvature.
                if (this.h[i] == 0)
                {
                    this.d[i + 1] = 0;
                }
                else
                {
                    this.d[i + 1] = (y[i + 1] - y[i]) / this.h[i];
                }
            }

            z[1] = this.d[2] - this.d[1] - this.h[0] * z[0];
            this.d[1] = 2 * (x[2] - x[0]);

            // Forward elimination: d becomes the pivots and z the reduced right-hand side; the
            // loop below then solves for z from the end back.
            for (int i = 1; i < this.num - 2; i++)
            {
                t = this.h[i] / this.d[i];
                z[i + 1] = this.d[i + 2] - this.d[i + 1] - z[i] * t;
                this.d[i + 1] = 2 * (x[i + 2] - x[i]) - this.h[i] * t;
            }

            z[this.num - 2] -= this.h[this.num - 2] * z[this.num - 1]; 
            for (int i = this.num - 2; i > 0; i--)
            {
                if (this.d[i] == 0)
                {
                    z[i] = 0;
                }
                else
                {
                    z[i] = (z[i] - this.h[i] * z[i + 1]) / this.d[i];
                }
            }
        }

        /// <summary>
        /// スプライン曲線
        /// </summary>
        /// <param name="t"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public double spline(double t, double[] x, double[] y, double[] z)
        {
            // x must be ascending for this search. A t before the first knot or after the last is
            // extrapolated from the end interval, while a zero-width interval returns y[i].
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
                // Same cubic as in GPSSplineCoordinate: y[i] + b*u + 3*z[i]*u^2 +
                // (z[i+1]-z[i])/h*u^3, where b is the slope less h*(2*z[i]+z[i+1]).
                return (((z[i + 1] - z[i]) * u / h + z[i] * 3) * u + ((y[i + 1] - y[i]) / h - (z[i] * 2 + z[i + 1]) * h)) * u + y[i];

            }
        }
    }
}
