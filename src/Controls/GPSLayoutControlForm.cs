using System;
using System.Drawing;
using System.Windows.Forms;
using GPSLoggerVideoLink3.Common;
using GPSLoggerVideoLink3.Data;
using GPSLoggerVideoLink3.Properties;

namespace GPSLoggerVideoLink3.Controls
{
    /// <summary>
    /// The layout editor of one side's overlay around GPSPartsLayout.
    /// </summary>
    public class GPSLayoutControlForm : Form
    {
        /// <summary>
        /// The speed meter images of a design, slot 0 (the shown one, level 1) and the zoom
        /// levels 1 to 3, and how its needle is drawn on each. Design 0 is the only design.
        /// </summary>
        public static Image[] getSpeedMeterImageArr(int design, ref MeterDefine meterDefine)
        {
            Image[] images = { Resources.speedMeter1_1, Resources.speedMeter1_1, Resources.speedMeter1_2, Resources.speedMeter1_3 };
            meterDefine.lineColor = new int[] { 255, 0, 0 };
            for (int i = 0; i < 3; i++)
            {
                int size = images[i + 1].Width;
                meterDefine.lineLongLength[i] = size * 2 / 5;
                meterDefine.lineShortLength[i] = size / 10;
                meterDefine.lineSize[i] = size / 60 + 1;
                meterDefine.startAngle[i] = 135;
                meterDefine.topSpeedAngle[i] = 405;
                meterDefine.topSpeed[i] = 300;
                meterDefine.lineCenterPosX[i] = size / 2;
                meterDefine.lineCenterPosY[i] = images[i + 1].Height / 2;
                meterDefine.meterCharPosX[i] = size * 7 / 20;
                meterDefine.meterCharPosY[i] = images[i + 1].Height * 13 / 20;
            }
            return images;
        }

        /// <summary>
        /// The G-sensor images of a design, slot 0 and the zoom levels 1 to 3, and where its
        /// point is drawn on each (a 2 G scale). Design 0 is the only design.
        /// </summary>
        public static Image[] getGSensorMeterImageArr(int design, ref SensorDefine sensorDefine)
        {
            Image[] images = { Resources.gSensor1_1, Resources.gSensor1_1, Resources.gSensor1_2, Resources.gSensor1_3 };
            for (int i = 0; i < 3; i++)
            {
                sensorDefine.sensorLength[i] = images[i + 1].Width * 2 / 5;
                sensorDefine.sensorCenterPosX[i] = images[i + 1].Width / 2;
                sensorDefine.sensorCenterPosY[i] = images[i + 1].Height / 2;
                sensorDefine.sensorMode[i] = 2;
            }
            return images;
        }
    }
}
