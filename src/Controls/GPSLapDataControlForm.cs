using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using GPSLoggerVideoLink3.Common;
using GPSLoggerVideoLink3.Data;
using GPSLoggerVideoLink3.Properties;
using GPSLoggerVideoLink3.Window;

namespace GPSLoggerVideoLink3.Controls
{
    /// <summary>
    /// The lap list: the laps of each log with their output and compare flags, the start
    /// sector, and the print commands.
    /// </summary>
    public class GPSLapDataControlForm : Form
    {
        /// <summary>
        /// The row with the best value of a lap list (rows laid out as in FORMATS.md): mode 0 the
        /// smallest lap time (column 6), -1 the largest max speed (7), 10 to 19 the smallest time
        /// in column mode - 1. Rows without a value are passed over, the first of equal rows
        /// wins, and -1 means no row has a value.
        /// </summary>
        public static int getBestLap(ArrayList rows, int mode)
        {
            int column = (mode == 0) ? 6 : (mode == -1) ? 7 : mode - 1;
            int best = -1;
            double bestValue = 0;
            for (int i = 0; i < rows.Count; i++)
            {
                string text = ((string[])rows[i])[column];
                if (text == null || text.Equals(GPSAnalyze.NO_SECTOR))
                {
                    continue;
                }
                double value;
                try
                {
                    value = (mode == -1) ? -double.Parse(text, CultureInfo.InvariantCulture) : TimeSpan.Parse(GPSCommon.getExactTime(text), CultureInfo.InvariantCulture).TotalSeconds;
                }
                catch (FormatException)
                {
                    continue;
                }
                if (best == -1 || value < bestValue)
                {
                    best = i;
                    bestValue = value;
                }
            }
            return best;
        }
    }
}
