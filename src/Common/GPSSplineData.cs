/*
 * Resamples a list of GPS records, each a string array of sentence fields, to a denser rate by
 * spline interpolation. splineData parses every record into latitude, longitude and speed against
 * a time axis of record indices, then builds a spline table for each series. It then emits
 * splitnum1 copies of each record, with fields 3, 5 and 7 replaced by values interpolated at
 * fractional times. Hemisphere flags set while parsing are reused when writing coordinates back.
 */
using GPSLoggerVideoLink3.Data;
using System;
using System.Collections;

namespace GPSLoggerVideoLink3.Common
{
    class GPSSplineData
    {
        /// <summary>
        /// スプライン補間
        /// </summary>
        /// <param name="gpsData">GPS</param>
        /// <param name="rate">レート</param>
        public ArrayList splineData(ArrayList gpsData, int rate)
        {
            // データ数
            int dataRate = 10;
            int pos;

            int i;

            // スプライン補間数
            int splitnum1 = dataRate / rate;
            ArrayList lists;

            // 南北、東西
            bool northSouthFlag = false;
            // convNMEAtoLatLong updates these by ref on every record; whatever the last call
            // leaves is used for every output coordinate.
            bool eastWestFlag = false;
            GPSSplineCoordinate spline1;
            GPSSplineSpeed spline2;
            GPSSplineSpeed spline3;
            GPSSplineSpeed spline4;

            // 座標値
            double[] latCoord;
            double[] lonCoord;

            double[] time;
            double[] speed;
            double[] ypp;
            double[] ypp1;
            double[] ypp2;
            double[] ypp3;


            latCoord = new double[gpsData.Count];
            lonCoord = new double[gpsData.Count];
            double[] ypp4 = new double[gpsData.Count];
            double[] ypp5 = new double[gpsData.Count];

            time = new double[gpsData.Count];
            speed = new double[gpsData.Count];

            ypp = new double[gpsData.Count];          
            ypp1 = new double[gpsData.Count];
            ypp2 = new double[gpsData.Count];
            ypp3 = new double[gpsData.Count];

            for (i = 0; i < gpsData.Count; i++)
            {
                string[] str = (string[])gpsData[i];
                var tmpCoord = GPSAnalyze.convNMEAtoLatLong(str, ref northSouthFlag, ref eastWestFlag);
                latCoord[i] = tmpCoord.X;
                lonCoord[i] = tmpCoord.Y;
                // 時間
                time[i] = i;
                speed[i] = double.Parse(str[7]);
            }

            // 座標-スプライン
            spline1 = new GPSSplineCoordinate(gpsData.Count);
            spline1.maketable2(ref ypp, latCoord, lonCoord, ref ypp1, ref ypp2);

            // 速度-スプライン
            spline2 = new GPSSplineSpeed(gpsData.Count);
            spline2.maketable(time, speed, ref ypp3);

            // 緯度-スプライン
            spline3 = new GPSSplineSpeed(gpsData.Count);
            spline3.maketable(time, latCoord, ref ypp4);

            // 経度-スプライン
            spline4 = new GPSSplineSpeed(gpsData.Count);
            spline4.maketable(time, lonCoord, ref ypp5);

            pos = 0;

            lists = new ArrayList();
            // splitnum1 is 10 / rate in integer division: rate 5 gives 2 outputs per record and
            // rate 3 gives 3. Any rate above 10 gives 0 and an empty result, and rate 0 throws.
            for (int j = 0; j < gpsData.Count * splitnum1; j++)
            {
                string[] str = (string[])gpsData[pos];

                // pos advances after the last output of each group; with splitnum1 2, j 0 and 1
                // copy record 0, and j 2 and 3 copy record 1.
                if ((j % splitnum1) == (splitnum1 - 1))
                {
                    pos++;
                }

                // コピー
                string[] dest = new string[str.Length];

                for (int k = 0; k < str.Length; k++)
                {
                    dest[k] = str[k];
                }

                // Time steps by 1/splitnum1: with 4 records and splitnum1 2 it runs 0, 0.5, up to
                // 3.5, past the last record's time of 3.
                double dblCoordLat = spline3.spline((1 / (double)splitnum1) * j, time, latCoord, ypp4);
                double dblCoordLon = spline4.spline((1 / (double)splitnum1) * j, time, lonCoord, ypp5);
                var dpoint = new DPoint(dblCoordLat, dblCoordLon);

                // 経度緯度-NMEA
                string[] coord = GPSAnalyze.convLatLongtoNMEA(dpoint, northSouthFlag, eastWestFlag);
                // 緯度
                dest[3] = coord[1];
                // 経度
                dest[5] = coord[0];
                // 速度
                double dblSpeed = spline2.spline((1 / (double)splitnum1) * j,
                                                time,
                                                speed,
                                                ypp3);
                // The speed curve can swing below zero between samples, so negative values are
                // clamped.
                if (dblSpeed < 0)
                {
                    dblSpeed = 0;
                }
                // Formats with at least three integer digits and one decimal, so 12.34 becomes
                // "012.3".
                dest[7] = string.Format("{0:000.0}", dblSpeed);

                // リストに追加
                lists.Add(dest);
            }

            // Holds gpsData.Count * splitnum1 new arrays, with untouched fields copied from their
            // source record.
            return lists;
        }
    }
}
