using System;
using System.Globalization;
using GPSLoggerVideoLink3.Properties;

namespace GPSLoggerVideoLink3.Common
{
    /// <summary>
    /// Small shared helpers: the "True"/"False" flags of the lap lists, number and time text,
    /// the pixel mode of a video height, and the user settings kept in the registry.
    /// </summary>
    public class GPSCommon
    {
        private static String REG_FONT_NAME = "FONT_NAME";
        private static String REG_GRAPH_DISTANCE_STRING = "GRAPH_DISTANCE_STRING";
        private static String REG_CURRENT_METER = "CURRENT_METER";
        private static String REG_CURRENT_SENSOR = "CURRENT_SENSOR";

        public static bool isTrue(string flag)
        {
            return "True".Equals(flag);
        }

        public static bool isFalse(string flag)
        {
            return "False".Equals(flag);
        }

        /// <summary>
        /// The number in the text, or 0 when it is no number.
        /// </summary>
        public static int toInt(string text)
        {
            int value;
            if (int.TryParse(text, out value))
            {
                return value;
            }
            return 0;
        }

        /// <summary>
        /// Turns a lap or sector time such as "1:23.456" (or "0:01:23.456", "23.456") into
        /// "00:01:23.456", which DateTime.Parse reads as a time of day.
        /// </summary>
        public static string getExactTime(string time)
        {
            string[] parts = time.Trim().Split(':');
            int hour = 0;
            int minute = 0;
            if (parts.Length == 3)
            {
                hour = int.Parse(parts[0]);
                minute = int.Parse(parts[1]);
            }
            else if (parts.Length == 2)
            {
                minute = int.Parse(parts[0]);
            }
            double second = double.Parse(parts[parts.Length - 1], CultureInfo.InvariantCulture);
            return hour.ToString("00") + ":" + minute.ToString("00") + ":" + second.ToString("00.000", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// 1 for a height up to 590 lines, 2 up to 900, else 3.
        /// </summary>
        public static int getPixelMode(int height)
        {
            if (height <= 590)
            {
                return 1;
            }
            if (height <= 900)
            {
                return 2;
            }
            return 3;
        }

        public static string getFontName()
        {
            string name = GPSRegistoryControl.Instance.getUserRegistoryData(REG_FONT_NAME);
            if (name == null || name.Length == 0)
            {
                return Resources.GPS_Font_Name;
            }
            return name;
        }

        /// <summary>
        /// Whether the speed graph labels its distance lines; on unless set to "False".
        /// </summary>
        public static bool getGraphDistanceString()
        {
            return !isFalse(GPSRegistoryControl.Instance.getUserRegistoryData(REG_GRAPH_DISTANCE_STRING));
        }

        public static int getCurrentMeter()
        {
            return toInt(GPSRegistoryControl.Instance.getUserRegistoryData(REG_CURRENT_METER));
        }

        public static void setCurrentMeter(int meter)
        {
            GPSRegistoryControl.Instance.setUserRegistoryData(REG_CURRENT_METER, meter.ToString());
        }

        public static int getCurrentSendor()
        {
            return toInt(GPSRegistoryControl.Instance.getUserRegistoryData(REG_CURRENT_SENSOR));
        }

        public static void setCurrentSensor(int sensor)
        {
            GPSRegistoryControl.Instance.setUserRegistoryData(REG_CURRENT_SENSOR, sensor.ToString());
        }
    }
}
