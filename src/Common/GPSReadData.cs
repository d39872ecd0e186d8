/*
 * Reads GPS logs into ArrayLists of string-array rows. readCSV and readCRS return a file from its
 * nth section onward, with ("PATH","PATH") rows standing for section breaks. The NMEA readers
 * split comma lines into 17-slot rows. The full reader takes a text log, or the text that
 * readNmeaDataFromMP4 pulls out of an MP4's sample tables. It keeps rows with a fix, moves their
 * times to local time, detects 5 or 10 rows per second, and fills short seconds and small gaps
 * with copied rows. Both NMEA readers store the rate and an invalid-row count on the ProjectData,
 * in the main or second slot as isMain says, and call editCompass to put a smoothed heading in
 * field 8.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using GPSLoggerVideoLink3.Data;

namespace GPSLoggerVideoLink3.Common
{
    /// <summary>
    /// Only static helpers. The only shared state is the read-only mp4BoxType table and the
    /// temporary file that readNmeaDataFromMP4 writes and readNmeaData then reads.
    /// </summary>
    public class GPSReadData
    {
        /// <summary>
        /// CSVファイルからデータを抽出して配列に格納していきます
        /// 戻り値： totalPath
        /// </summary>
        public static ArrayList readCSV(string path, int iPathCount)
        {
            // Returns the rows of the iPathCount-th section, counting lines that start with
            // "<path>" from 1, followed by every later line of the file. The first row is a
            // ("PATH","PATH") marker when the section is found, and an unmatched count gives an
            // empty list. A count of 0 matches the first line unless that line starts with
            // "<path>".
            ArrayList causeData = new ArrayList();

            causeData.Clear();

            string readOneLine = null;

            using (StreamReader sr = new StreamReader(path))
            {
                //１行読み進んでquryが１件でも取得できなかったら終了
                int pathCount = 0;
                bool pathInFlag = false;
                // The line is read before the count test. So once the marker row is added, one
                // more line is read before the loop stops, and readOneLine keeps it for the step
                // below. Example: with iPathCount 2, the second "<path>" line adds the marker and
                // the line after it ends the loop.
                while ((readOneLine = sr.ReadLine()) != null && causeData.Count <= 0)
                {
                    if (readOneLine.StartsWith("<path>"))
                    {
                        pathCount++;
                        pathInFlag = true;
                    }
                    if (pathCount == iPathCount)
                    {
                        causeData.Add(new string[] { "PATH", "PATH" });
                    }
                    else
                    {
                        pathInFlag = false;
                    }
                }
                // pathInFlag is still true only when the matching line itself started with
                // "<path>". The extra line read by the loop is then split and added as the first
                // data row, so it is not lost.
                if (pathInFlag)
                {
                    string[] splitData0 = readOneLine.Split(',');
                    causeData.Add(splitData0);
                }

                // From here on no sections are counted: every remaining line is added, so the
                // result also holds all later sections.
                while ((readOneLine = sr.ReadLine()) != null)
                {
                    // A line without a comma, such as a bare "<path>" line, becomes a marker row;
                    // any other line becomes its split fields.
                    if (readOneLine.IndexOf(',') == -1)
                    {
                        causeData.Add(new string[] { "PATH", "PATH" });
                    }
                    else
                    {
                        //CSVファイル記載型をスプリット
                        string[] splitData = readOneLine.Split(',');

                        //データベースのvaluesに記載する型をスプリット
                        causeData.Add(splitData);
                    }
                }
            }
            return causeData;
        }


        public static ArrayList readCRS(string path, int iPathCount)
        {
            // Same section walk as readCSV, but sections open with lines starting with "SP", and
            // data comes in line pairs: each row is {line, next line}, neither split.
            ArrayList causeData = new ArrayList();

            causeData.Clear();

            string readOneLine = null;
            string readData = null;

            using (StreamReader sr = new StreamReader(path))
            {
                //１行読み進んでquryが１件でも取得できなかったら終了
                int pathCount = 0;
                bool pathInFlag = false;
                while ((readOneLine = sr.ReadLine()) != null && causeData.Count <= 0)
                {
                    if (readOneLine.StartsWith("SP"))
                    {
                        pathCount++;
                        pathInFlag = true;
                    }
                    if (pathCount == iPathCount)
                    {
                        causeData.Add(new string[] { "PATH", "PATH" });
                    }
                    else
                    {
                        pathInFlag = false;
                    }
                }
                // As in readCSV, the line read after the match is taken, here together with the
                // line that follows it.
                if (pathInFlag)
                {
                    //２行目を取得
                    readData = sr.ReadLine();
                    //CSVファイル記載型をスプリット
                    string[] splitData = { readOneLine, readData };
                    causeData.Add(splitData);
                }

                // A line containing "SP" anywhere becomes a marker row and is not paired. Every
                // other line is paired with the next one, which is null when the file ends first.
                while ((readOneLine = sr.ReadLine()) != null)
                {
                    if (readOneLine.Contains("SP"))
                    {
                        causeData.Add(new string[] { "PATH", "PATH" });
                    }
                    else
                    {
                        //２行目を取得
                        readData = sr.ReadLine();
                        //CSVファイル記載型をスプリット
                        string[] splitData = { readOneLine, readData };

                        //データベースのvaluesに記載する型をスプリット
                        causeData.Add(splitData);
                    }
                }
            }
            return causeData;
        }

        public static ArrayList readNmeaData(string path, string digSpiceFileName, ProjectData prjData, bool isMain)
        {
            // When the file is the one named by digSpiceFileName, the full reader below handles
            // it. Field 16 is then left empty, and the fix check, rate detection and gap filling
            // apply.
            if ( path.Equals(digSpiceFileName) )
            {
                return readNmeaData(path, prjData, isMain);
            }
            // Otherwise each comma line is taken as it is, with no fix check, time conversion or
            // gap filling, and field 16 holds digSpiceFileName.
            ArrayList causeData = new ArrayList();

            causeData.Clear();
            string readOneLine = null;

            string lastTime = "";
            // Maps each time step between consecutive rows, as a decimal, to how many times it
            // occurred.
            Hashtable diffList = new Hashtable();

            using (StreamReader sr = new StreamReader(path))
            {
                while ((readOneLine = sr.ReadLine()) != null)
                {
                    if (readOneLine.IndexOf(',') != -1)
                    {
                        //CSVファイル記載型をスプリット
                        string[] splitData = readOneLine.Split(',');
                        // Rows are widened to 17 slots; fields the line does not have stay null.
                        string[] data = new string[17];
                        splitData.CopyTo(data, 0);

                        data[16] = digSpiceFileName;
                        causeData.Add(data);

                        //時刻の差異チェック
                        if (!lastTime.Equals(""))
                        {
                            // Field 1 is the time of day. Example: rows at 120000.0, 120000.2 and
                            // 120000.4 give the key 0.2 a count of 2.
                            decimal diffTime = decimal.Parse(data[1]) - decimal.Parse(lastTime);
                            //データベースのvaluesに記載する型をスプリット
                            if (diffList.ContainsKey(diffTime))
                            {
                                // The count goes up by one by removing the key and adding it again
                                // with the new value.
                                int count = int.Parse(diffList[diffTime].ToString());
                                diffList.Remove(diffTime);
                                diffList.Add(diffTime, count + 1);
                            }
                            else
                            {
                                diffList.Add(diffTime, 1);
                            }
                        }
                        // The time is kept as text and parsed again with the next row.
                        lastTime = data[1].ToString();
                    }
                }
            }
            // Headings are derived only after all rows are in, because editCompass needs each
            // row's neighbours.
            editCompass(causeData);
            if ( isMain )
            {
                // The rate is the inverse of the most frequent time step: 0.2 s gives 5, and 0.1 s
                // gives 10. No fix check is done here, so the invalid count is 0.
                prjData.gpsRate = (int)(1 / getHashtableMaxValuesKey(diffList));
                prjData.invalidDataCount = 0;
            }
            else
            {
                // The second log writes gpsRate2 and invalidDataCount2 instead.
                prjData.gpsRate2 = (int)(1 / getHashtableMaxValuesKey(diffList));
                prjData.invalidDataCount2 = 0;
            }

            return causeData;
        }

        /// <summary>
        /// Replaces field 8 of each row after the first with a compass heading in degrees,
        /// clockwise from north so that east is 90. The heading comes from the step between the
        /// row's position and the previous row's, and is then smoothed over five rows.
        /// GPSAnalyze.convNMEAtoLatLong gives the positions; X and Y are used as longitude and
        /// latitude in degrees, since the cosine of Y scales the X difference. The first row keeps
        /// its own field 8.
        /// </summary>
        public static void editCompass(ArrayList causeData)
        {
            // isSouth and isWest go by reference into every conversion, so their values carry from
            // one row to the next. lastX holds the previous segment's reversed bearing.
            bool isSouth = false;
            bool isWest = false;
            double lastX = 0;

            for (int i = 1; i < causeData.Count; i++)
            {
                string[] data = (string[])causeData[i];
                string[] data1 = (string[])causeData[i - 1];
                // Each position is converted twice, once as the current row and once as the
                // previous one.
                DPoint dp = GPSAnalyze.convNMEAtoLatLong(data, ref isSouth, ref isWest);
                DPoint dp1 = GPSAnalyze.convNMEAtoLatLong(data1, ref isSouth, ref isWest);
                // A row at the same position as the one before copies that row's field 8. It skips
                // the lastX update, so the next moving row is averaged with the last real
                // movement.
                if ( dp.X == dp1.X && dp.Y == dp1.Y )
                {
                    data[8] = data1[8];
                    continue;
                }
                double dx;
                double result = 0;
                double result2 = 0;
                dx = dp.X - dp1.X;
                // The longitude step is shrunk by the cosine of the latitude so that east and
                // north steps are in comparable units. Example: at latitude 60 a step of 0.002
                // degrees east counts as 0.001.
                dx *= Math.Cos(Math.PI * (dp.Y / 180));
                double dy = dp.Y - dp1.Y;
                if (dx * dx + dy * dy > 0)
                {
                    // Acos gives the angle from east, 0 to 180. A southward step mirrors it into
                    // 180 to 360, which gives a counterclockwise angle from east.
                    result = Math.Acos(dx / Math.Sqrt(dx * dx + dy * dy));
                    result = result / Math.PI * 180;
                    if (dy < 0)
                        result = 360 - result;
                    // 270 minus that angle is the compass bearing turned by 180; the 180 is added
                    // back after averaging. Example: a step due east has angle 0, so result is
                    // 270, and 270 + 180 - 360 gives 90.
                    result = 360 - (result + 90);
                    if (result < 0)
                        result += 360;
                }
                else
                {
                    result = 0;
                    lastX = result;
                }
                // The first pair has no earlier segment, so it is averaged with itself.
                if (i == 1)
                {
                    lastX = result;
                }
                // The row takes the mean of its own segment and the previous one. When the two are
                // more than 180 apart, 360 is added so the mean falls on the short arc. Example:
                // 10 after 350 gives (10 + 350 + 360) / 2 = 360, which becomes 180 after the flip.
                if (result != lastX)
                {
                    if (result < lastX)
                    {
                        if ((result + 180) < lastX)
                        {
                            result2 = (result + lastX + 360) / 2;
                        }
                        else
                        {
                            result2 = (result + lastX) / 2;
                        }
                    }
                    else
                    {
                        if ((lastX + 180) < result)
                        {
                            result2 = (result + lastX + 360) / 2;

                        }
                        else
                        {
                            result2 = (result + lastX) / 2;
                        }
                    }
                }
                else
                {
                    result2 = (result + lastX) / 2;
                }
                result2 += 180;
                if(result2 > 360)
                    result2 -= 360;

                data[8] = result2.ToString();
                // The last row has no following row to share, so it takes its own segment's
                // bearing, flipped, without averaging.
                if (i == causeData.Count - 1)
                {
                    double check = result;
                    check += 180;
                    if (check > 360)
                        check -= 360;
                    data[8] = check.ToString();
                }
                lastX = result;
            }

            // The window needs two rows on each side, so the first two and last two rows are not
            // smoothed, and a window with any empty heading is skipped. Results are written back
            // in place, so the two rows before the centre already hold smoothed values when a
            // window is read.
            for (int i = 2; i < causeData.Count - 2; i++)
            {
                string[] data1 = (string[])causeData[i - 2];
                if (data1[8].Equals(""))
                    continue;
                string[] data2 = (string[])causeData[i - 1];
                if (data2[8].Equals(""))
                    continue;
                string[] data3 = (string[])causeData[i];
                if (data3[8].Equals(""))
                    continue;
                string[] data4 = (string[])causeData[i + 1];
                if (data4[8].Equals(""))
                    continue;
                string[] data5 = (string[])causeData[i + 2];
                if (data5[8].Equals(""))
                    continue;

                // The headings are averaged as turns from the middle row's heading, taken the
                // short way, so a window across north stays near 0/360.
                double center = double.Parse(data3[8]);
                double turns = 0;
                foreach (string[] window in new string[][] { data1, data2, data3, data4, data5 })
                {
                    // C# % keeps the sign of the left operand, so 540 is added before the second %
                    // to keep each turn between -180 and 180. Example: centre 350 and heading 10
                    // give (-340 + 540) % 360 - 180 = 20.
                    turns += ((double.Parse(window[8]) - center) % 360 + 540) % 360 - 180;
                }
                // Example: turns of 0, 20, 20, 0 and -10 around 350 sum to 30, so the result is
                // (350 + 6 + 360) % 360 = 356.
                double result = (center + turns / 5 + 360) % 360;
                data3[8] = result.ToString();
            }
        }
        /// <summary>
        /// CSVファイルからデータを抽出して配列に格納していきます
        /// 戻り値： totalPath
        /// </summary>
        public static ArrayList readNmeaData(string path, ProjectData prjData, bool isMain)
        {
            // One pass picks the rate. A second pass keeps rows with a fix, converts their times
            // to local time, tags each with a sub-second suffix and pads each second to the full
            // count. Fields as used here: 1 is hhmmss, 2 the status that must be "A", 3 and 5 the
            // coordinates, 7 the speed, 8 the heading and 9 ddmmyy.
            ArrayList causeData = new ArrayList();

            // Suffixes added to the hhmmss time, one per row within a second; the length of the
            // table in use is the rate in rows per second.
            string[] btsRateFive = { ".000", ".200", ".400", ".600", ".800" };
            string[] btsRateTen = { ".000", ".100", ".200", ".300", ".400", ".500", ".600", ".700", ".800", ".900" };
            string[] dataRate = null;

            causeData.Clear();
            string readOneLine = null;

            // addCnt counts the rows kept for the current second, chkCnt the rows without a fix,
            // and lastSpeed is used to fill empty speed fields.
            int addCnt = 0;
            string lastTime = "";
            string lastDate = "";
            int chkCnt = 0;
            string lastSpeed = "0";
            // An MP4 is first turned into a temporary text file of its embedded NMEA lines, and
            // that file is read instead.
            if (".MP4".Equals(Path.GetExtension(path).ToUpper()))
            {
                path = readNmeaDataFromMP4(path);
            }

            // Failed extraction gives "", and so an empty list with no rate set.
            if (path == "")
            {
                return causeData;
            }

            try
            {
                using (StreamReader sr = new StreamReader(path))
                {
                    bool first = true;
                    string chkTime = "";
                    int chkCount = 0;
                    // Consecutive lines whose time shares the same hhmmss are counted. A run of
                    // exactly 5 or 10 at a change of second only clears first the first time it
                    // occurs; a later such run sets the rate and ends the scan. Any other count
                    // restarts the tally.
                    while ((readOneLine = sr.ReadLine()) != null)
                    {
                        if (readOneLine.IndexOf(',') != -1)
                        {
                            string[] checkData = readOneLine.Split(',');
                            // A line without a 6-character time, such as one logged before a fix,
                            // takes no part in the count. A missing file gives an empty list.
                            if (checkData[1].Length < 6)
                            {
                                continue;
                            }
                            if (checkData[1].Substring(0, 6).Equals(chkTime))
                            {
                                chkCount++;
                            }
                            else
                            {
                                if (chkCount == 5)
                                {
                                    if (!first)
                                    {
                                        dataRate = btsRateFive;
                                        break;
                                    }
                                    first = false;
                                }
                                else if (chkCount == 10)
                                {
                                    if (!first)
                                    {
                                        dataRate = btsRateTen;
                                        break;
                                    }
                                    first = false;
                                }
                                else
                                {
                                    chkCount = 1;
                                }
                                chkTime = checkData[1].Substring(0, 6);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return causeData;
            }
            // When no run decides, as in a short file, 5 per second is used.
            if (dataRate == null)
            {
                dataRate = btsRateFive;
            }
            // The rate is stored before the second pass; gpsRateCheck may later lower it to 5.
            if (isMain)
            {
                prjData.gpsRate = dataRate.Length;
            }
            else
            {
                prjData.gpsRate2 = dataRate.Length;
            }
            // lastTime and lastDate hold the converted time of the previous row read, whether or
            // not it was kept.
            using (StreamReader sr = new StreamReader(path))
            {
                while ((readOneLine = sr.ReadLine()) != null)
                {
                    if (readOneLine.IndexOf(',') != -1)
                    {
                        //CSVファイル記載型をスプリット
                        string[] splitData = readOneLine.Split(',');
                        // At 5 per second a line needs exactly 12 fields and a 6-character time
                        // and date. At 10 per second it needs 11 or more fields, and the time and
                        // date may be 6 to 10 characters long, so the time may carry a fraction.
                        if (dataRate.Length == 5)
                        {
                            if (splitData.Length != 12 || splitData[1].Length != 6 ||
                                splitData[9].Length != 6)
                                continue;

                        }
                        else
                        {
                            if (splitData.Length < 11 || splitData[1].Length < 6 || splitData[1].Length > 10 ||
                                splitData[9].Length < 6 || splitData[9].Length > 10)
                                continue;
                        }
                        // An empty speed takes the speed of the last kept row, or "0" before any
                        // row is kept.
                        if (splitData[7].Length == 0)
                        {
                            splitData[7] = lastSpeed;
                        }
                        // The date is ddmmyy with years from 2000 on; the time is hhmmss, and any
                        // fraction is dropped.
                        int day = GPSCommon.toInt(splitData[9].Substring(0, 2));
                        int mon = GPSCommon.toInt(splitData[9].Substring(2, 2));
                        int year = GPSCommon.toInt(splitData[9].Substring(4, 2)) + 2000;
                        int hour = GPSCommon.toInt(splitData[1].Substring(0, 2));
                        int min = GPSCommon.toInt(splitData[1].Substring(2, 2));
                        int sec = GPSCommon.toInt(splitData[1].Substring(4, 2));
                        DateTime dt;
                        try
                        {

                            // An impossible value, such as month 13, is logged to linkinfo.err in
                            // the temporary folder, which is overwritten, and the line is skipped.
                            dt = new DateTime(year, mon, day, hour, min, sec);
                        }
                        catch (Exception e)
                        {

                            using (StreamWriter errWt = new StreamWriter(GPSPath.temporaryDirPath + @"\linkinfo.err", false, System.Text.Encoding.GetEncoding("shift_jis")))
                            {

                                errWt.WriteLine(e.Message);
                                errWt.WriteLine(e.StackTrace);

                                errWt.WriteLine("year:" + year.ToString() + " mon:" + mon.ToString() + " day:" + day.ToString() + " hour:" + hour.ToString() + " min:" + min.ToString() + " sec:" + sec.ToString());
                            }
                            continue;
                        }
                        // Times are read as UTC and turned into local time, and fields 9 and 1 are
                        // rewritten with the local date and time. Example: 231500 with a local
                        // offset of +9 hours becomes 081500 of the next day.
                        DateTime dt1 = TimeZoneInfo.ConvertTimeFromUtc(dt, TimeZoneInfo.Local);
                        splitData[9] = dt1.Day.ToString("00") + dt1.Month.ToString("00") + dt1.Year.ToString().Substring(2, 2);
                        splitData[1] = dt1.Hour.ToString("00") + dt1.Minute.ToString("00") + dt1.Second.ToString("00");

                        // A row without status "A" is dropped, but its time still serves as the
                        // reference for the next row's gap check.
                        if (!splitData[2].Equals("A"))
                        {
                            if (causeData.Count == 0)
                            {
                                // Only the rows before the first kept row are counted.
                                chkCnt++;
                            }
                            lastTime = splitData[1];
                            lastDate = splitData[9];

                            continue;
                        }
                        else
                        {
                            //CSVファイル記載型をスプリット
                            string[] data = new string[17];
                            // Field 16 is left empty in this reader.
                            splitData.CopyTo(data, 0);
                            data[16] = "";

                            if (!lastTime.Equals(data[1]))
                            {
                                // A previous second with fewer rows than the rate is topped up
                                // with copies of its last row. Example: at 5 per second with .000,
                                // .200 and .400 kept, copies tagged .600 and .800 are added.
                                if (addCnt != 0 && addCnt < dataRate.Length)
                                {
                                    string[] tmpData = (string[])causeData[causeData.Count - 1];
                                    string tmpTime = tmpData[1].Substring(0, 6);
                                    for (int j = addCnt; j < dataRate.Length; j++)
                                    {
                                        string[] data2 = new string[17];
                                        tmpData.CopyTo(data2, 0);
                                        data2[1] = tmpTime + dataRate[j];
                                        causeData.Add(data2);
                                    }
                                }
                                addCnt = 0;

                                // Both strings are ddmmyy followed by hhmmss. A row with no
                                // earlier row has nothing to compare with and skips the check.
                                string timestr1 = data[9] + data[1];
                                string timestr2 = lastDate + lastTime;
                                if (!timestr2.Equals(""))
                                {
                                    DateTime dt2;
                                    DateTime dt3;
                                    try
                                    {
                                        dt2 = DateTime.ParseExact(timestr1, "ddMMyyHHmmss", null);
                                        dt3 = DateTime.ParseExact(timestr2, "ddMMyyHHmmss", null);
                                    }
                                    catch (Exception e)
                                    {

                                        using (StreamWriter errWt = new StreamWriter(GPSPath.temporaryDirPath + @"\linkinfo.err", false, System.Text.Encoding.GetEncoding("shift_jis")))
                                        {

                                            errWt.WriteLine(e.Message);
                                            errWt.WriteLine(e.StackTrace);

                                            errWt.WriteLine("timestr1:" + timestr1 + " timestr2:" + timestr2);
                                        }
                                        continue;
                                    }
                                    TimeSpan ts = dt2 - dt3;
                                    // A gap of 5 seconds or more drops everything collected so
                                    // far, so only the data after the last such gap is returned.
                                    if (ts.TotalSeconds >= 5)
                                    {
                                        causeData.Clear();
                                    }
                                    else if (ts.TotalSeconds > 1 && causeData.Count > 0)
                                    {
                                        // Each missing second after the last kept one is filled
                                        // with copies of the last row, one per sub-second slot.
                                        // Rows without a fix before the first kept row leave
                                        // nothing to copy and no gap to fill.
                                        for (int j = 1; j < ts.TotalSeconds; j++)
                                        {
                                            // Example: last row at 120000 and this row at 120003,
                                            // at 5 per second: j runs over 1 and 2, adding ten
                                            // rows from 120001.000 to 120002.800.
                                            dt2 = dt3.AddSeconds(j);
                                            string date = dt2.ToString("ddMMyy");
                                            string time = dt2.ToString("HHmmss");
                                            for (int ii = 0; ii < dataRate.Length; ii++)
                                            {
                                                string[] tmpData = new string[17];
                                                ((string[])causeData[causeData.Count - 1]).CopyTo(tmpData, 0);
                                                tmpData[9] = date;
                                                tmpData[1] = time + dataRate[ii];
                                                causeData.Add(tmpData);
                                            }
                                        }
                                    }
                                }
                            }
                            // Rows beyond the rate within one second are dropped; for example, an
                            // eleventh row in a 10 per second stream is ignored.
                            if (addCnt < dataRate.Length)
                            {
                                lastTime = data[1];
                                lastDate = data[9];
                                lastSpeed = data[7];

                                // The suffix goes after the whole-second time. Example: the third
                                // row of a second at 5 per second becomes 120000.400.
                                data[1] += dataRate[addCnt++];
                                data[3] = getCorrectionLatValue(data[3]);
                                data[5] = getCorrectionLatValue(data[5]);
                                //データベースのvaluesに記載する型をスプリット
                                causeData.Add(data);
                            }
                        }
                    }
                }
            }

            if ( isMain )
            {
                prjData.invalidDataCount = chkCnt;
            }
            else
            {
                prjData.invalidDataCount2 = chkCnt;
            }
            // Headings are filled in before the rate check, because gpsRateCheck also compares
            // field 8.
            editCompass(causeData);
            // A 10 per second stream whose rows mostly come in identical pairs is cut to every
            // other row and reported as 5.
            if (dataRate.Length == 10 && gpsRateCheck(ref causeData))
            {
                if (isMain)
                {
                    prjData.gpsRate = 5;
                }
                else
                {
                    prjData.gpsRate2 = 5;
                }
            }

            return causeData;
        }

        /// <summary>
        /// Starts a block at each row tagged .000 and compares its rows 0-1, 2-3, 4-5, 6-7 and 8-9
        /// on latitude, longitude, speed and heading, then moves past the block. Example: 7
        /// identical pairs out of 10 give 0.7.
        /// </summary>
        private static bool gpsRateCheck(ref ArrayList causeData)
        {
            int tmpCnt = 0;
            int equalCnt = 0;
            for (int i = 0; i < causeData.Count - 1; i++)
            {
                string[] data = (string[])causeData[i];
                if (data[1].Substring(7) == "000")        // 小数点３桁目が'000'
                {
                    for (int j = i; j < i + 10 && j < causeData.Count - 1; j += 2)
                    {
                        data = (string[])causeData[j];
                        string[] data1 = (string[])causeData[j + 1];

                        tmpCnt++;
                        if (data[3] == data1[3] && data[5] == data1[5] && data[7] == data1[7] && data[8] == data1[8])
                        {
                            equalCnt++;
                        }
                    }
                    i += 10;
                }
            }

            // Above 0.6, causeData is replaced in place by the rows at even indexes and true is
            // returned. With no .000 row the ratio is 0/0, which is NaN, so the test fails and
            // false is returned.
            if ((float)equalCnt / (float)tmpCnt > 0.6)
            {
                ArrayList newData = new ArrayList();
                for (int i = 0; i < causeData.Count; i += 2)
                {
                    newData.Add(causeData[i]);
                }
                causeData.Clear();
                causeData.AddRange(newData);
                return true;
            }
            return false;
        }
        /// <summary>
        /// latをlatにいれてはいけない。
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private static string getCorrectionLatValue(string str)
        {
            // Forces exactly six digits after the decimal point, padding with zeros or cutting off
            // extra digits. Example: 3539.1234 becomes 3539.123400, and 13946.12345678 becomes
            // 13946.123456.
            string wlat;
            wlat = str;
            int dp = wlat.IndexOf(@".");
            if (dp != -1 || wlat.Substring(dp).Length != 6)
            {
                if (wlat.Substring(dp).Length < 7)
                {
                    wlat += "000000";
                }
                wlat = (wlat.Substring(0, dp)) + (wlat.Substring(dp, 7));
            }
            return wlat;
        }

        /// <summary>
        /// 群長の最大のキーを返却
        /// </summary>
        /// <param name="ht"></param>
        /// <returns></returns>
        private static double getHashtableMaxValuesKey(Hashtable ht)
        {
            // Returns the key with the highest count, both parsed as double. A tie keeps whichever
            // key the Hashtable gives first, and an empty table gives 0.
            double maxkey = 0;
            double maxval = 0;
            IDictionaryEnumerator ide = ht.GetEnumerator();
            while (ide.MoveNext())
            {
                if (maxval < double.Parse(ide.Value.ToString()))
                {
                    maxkey = double.Parse(ide.Key.ToString());
                    maxval = double.Parse(ide.Value.ToString());
                }
            }
            return maxkey;
        }

        // ------------------------------------------------------------------------------------------
        // MP4のNMEAデータを取得する。
        // 以下手順
        // ①moov⇒BOX位置へ移動
        // ②trak⇒mdia⇒minf⇒stbl⇒BOX位置へ移動
        // ------------------------------------------------------------------------------------------
        private static string[] mp4BoxType = {
            "ainf",
            "albm",
            "alou",
            "angl",
            "auth",
            "avcn",
            "bloc",
            "bpcc",
            "buff",
            "bxml",
            "ccid",
            "cdef",
            "clfn",
            "clid",
            "clip",
            "clsf",
            "cmap",
            "cmid",
            "cmnm",
            "cmov",
            "cmvd",
            "co64",
            "coin",
            "coll",
            "colr",
            "cprt",
            "crgn",
            "crhd",
            "cslg",
            "ctab",
            "ctts",
            "cvru",
            "date",
            "dcfD",
            "dcom",
            "dinf",
            "dref",
            "dscp",
            "dsgd",
            "dstg",
            "edts",
            "elng",
            "elst",
            "emsg",
            "esds",
            "fdel",
            "feci",
            "fecr",
            "fiel",
            "fiin",
            "fire",
            "fpar",
            "free",
            "frma",
            "ftyp",
            "gitn",
            "gmhd",
            "gnre",
            "grpi",
            "hdlr",
            "hinf",
            "hmhd",
            "hnti",
            "hpix",
            "icnu",
            "ID32",
            "idat",
            "ihdr",
            "iinf",
            "iloc",
            "imap",
            "imif",
            "infe",
            "infu",
            "iods",
            "iphd",
            "ipmc",
            "ipro",
            "iref",
            "jP  ",
            "jp2c",
            "jp2h",
            "jp2i",
            "junk",
            "kmat",
            "kywd",
            "leva",
            "load",
            "loci",
            "lrcu",
            "ludt",
            "m7hd",
            "manu",
            "matt",
            "mdat",
            "mdhd",
            "mdia",
            "mdri",
            "meco",
            "mehd",
            "mere",
            "meta",
            "mfhd",
            "mfra",
            "mfro",
            "minf",
            "mjhd",
            "modl",
            "moof",
            "moov",
            "mvcg",
            "mvci",
            "mvex",
            "mvhd",
            "mvra",
            "nmhd",
            "ochd",
            "odaf",
            "odda",
            "odhd",
            "odhe",
            "odrb",
            "odrm",
            "odtt",
            "ohdr",
            "padb",
            "paen",
            "pclr",
            "pdin",
            "perf",
            "pict",
            "pitm",
            "pnot",
            "prft",
            "pssh",
            "rdrf",
            "reel",
            "res ",
            "resc",
            "resd",
            "rinf",
            "rmcd",
            "rmcs",
            "rmda",
            "rmdr",
            "rmqu",
            "rmra",
            "rmvc",
            "rtng",
            "saio",
            "saiz",
            "sbgp",
            "scen",
            "schi",
            "schm",
            "sdep",
            "sdhd",
            "sdtp",
            "sdvp",
            "segr",
            "senc",
            "sgpd",
            "shot",
            "sidx",
            "sinf",
            "skip",
            "slno",
            "smhd",
            "srmb",
            "srmc",
            "srpp",
            "ssix",
            "stbl",
            "stco",
            "stdp",
            "sthd",
            "strd",
            "stri",
            "strk",
            "stsc",
            "stsd",
            "stsg",
            "stsh",
            "stss",
            "stsz",
            "stts",
            "styp",
            "stz2",
            "subs",
            "swtc",
            "tfad",
            "tfdt",
            "tfhd",
            "tfma",
            "tfra",
            "thmb",
            "tibr",
            "tiri",
            "titl",
            "tkhd",
            "tlou",
            "traf",
            "trak",
            "tref",
            "trex",
            "trgr",
            "trik",
            "trun",
            "tsel",
            "udta",
            "uinf",
            "UITS",
            "ulst",
            "urat",
            "url ",
            "uuid",
            "vmhd",
            "vwdi",
            "wfex",
            "wide",
            "xml ",
            "yrrc",
        };

        /// <summary>
        /// Writes the NMEA text embedded in an MP4 to MP4PGSdata.txt under GPSPath.temporaryDirPath
        /// and returns that path, or "" on a bad box or read error. Boxes are walked flat from the
        /// start of the file. After each header the next 8 bytes are peeked, and if they name a
        /// type in mp4BoxType the box is entered rather than skipped; in this way containers such
        /// as moov, trak, mdia, minf and stbl are descended into. A matching hdlr marks a GPS
        /// track, whose stsz gives the sample sizes and whose stco gives their offsets.
        /// </summary>
        public static string readNmeaDataFromMP4(string path)
        {
            string outFilePath = GPSPath.temporaryDirPath + @"MP4PGSdata.txt";
            bool isLinkData = false;
            // Output is appended, so any earlier file is removed first. If no GPS track is found
            // the file is never written; the caller's read of it then fails, and the caller
            // returns an empty list.
            File.Delete(outFilePath);
            int bufPos = 0;
            bool isGpsAvailable = false;

            byte[] buf_stsz = null;
            byte[] buf_stco = null;
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                while (true)
                {
                    long boxSize = 0;
                    string typestr = "";
                    // Each pass starts at a box header; fewer than 8 bytes left ends the walk.
                    if (readMP4BOXInfo(fs, bufPos, ref boxSize, ref typestr) < 8)
                    {
                        break;
                    }
                    bool isSkip = false;//対象外
                    string typestr2 = "";
                    long boxSize2 = 0;
                    // The first 8 bytes of the body are read as if they were a header.
                    if (readMP4BOXInfo(fs, bufPos, ref boxSize2, ref typestr2) < 8)
                    {
                        break;
                    }
                    for (int i = 0; i < mp4BoxType.Length; i++)
                    {
                        if (typestr2 == mp4BoxType[i])
                        {
                            isSkip = true;
                            break;
                        }
                    }
                    // In both branches the peeked bytes are given back. When they named a known
                    // type, the loop goes on from them, which steps into the current box;
                    // otherwise the box is handled below with the stream at its body.
                    if (!isSkip)
                    {
                        //BOXサイズ/種別情報を戻しておく
                        fs.Seek(-8, SeekOrigin.Current);
                    }
                    else
                    {
                        //対象外の場合、次へ
                        fs.Seek(-8, SeekOrigin.Current);
                        continue;
                    }

                    // Only a 40-byte hdlr is read. 25 bytes are skipped and 7 read, so 32 body
                    // bytes plus the 8-byte header end exactly at the box's end. The 7 bytes are
                    // matched as ASCII against "DYI GPS" and "GPSLINK"; a "GPSLINK" match also
                    // makes chunk offsets be read as 64-bit values.
                    if (typestr.ToUpper().StartsWith("HDLR") && boxSize == 40)
                    {
                        //ハンドラ情報取得
                        byte[] work_bt1 = new byte[7];
                        //ハンドラタイプが記録されている位置までポジションを移動させる(ボックスサイズ8+バージョン1+フラグ3+プリセット4+真上のハンドラタイプの位置）
                        fs.Seek(25, SeekOrigin.Current);
                        //ハンドラの記録
                        fs.Read(work_bt1, bufPos, 7);

                        //ハンドラタイプを文字列に変換
                        string str_type = System.Text.Encoding.ASCII.GetString(work_bt1);
                        if (str_type == "DYI GPS")
                        {
                            isGpsAvailable = true;
                        }
                        if (str_type == "GPSLINK")
                        {
                            isGpsAvailable = true;
                            isLinkData = true;
                        }
                    }
                    else if (typestr.ToUpper().StartsWith("STSZ") & isGpsAvailable)
                    {//サンプルサイズボックス(stsz) ※位置情報が含まれている箇所を特定
                        // An stsz is kept only after a GPS hdlr has been seen. A body that does
                        // not fit in the file stops the extraction with "".
                        if (!isBoxBodyInStream(fs, boxSize))
                        {
                            return "";
                        }
                        buf_stsz = new byte[boxSize - 8];
                        fs.Read(buf_stsz, bufPos, (int)boxSize - 8);
                    }
                    else if (typestr.ToUpper().StartsWith("STCO") & isGpsAvailable && buf_stsz != null)
                    {//チャンクオフセットボックス(stco)  ※位置情報が格納されている位置を特定
                        if (!isBoxBodyInStream(fs, boxSize))
                        {
                            return "";
                        }
                        buf_stco = new byte[boxSize - 8];
                        fs.Read(buf_stco, bufPos, (int)boxSize - 8);
                        try
                        {
                            StringBuilder sb = new StringBuilder();
                            using (FileStream fs2 = new FileStream(path, FileMode.Open, FileAccess.Read))
                            {
                                //ポジション情報の配列分ループ
                                for (int i = 0; i < buf_stsz.Length - 12; i = i + 4)
                                {
                                    // Sample n pairs the nth stsz entry with the nth stco entry,
                                    // one sample per chunk. stsz entries start after 12 bytes,
                                    // stco entries after 8. Values are big-endian, so their bytes
                                    // are reversed for BitConverter. Example: the second sample, i
                                    // = 4, has its size at stsz bytes 16 to 19 and its offset at
                                    // stco bytes 12 to 15, or 16 to 23 in 64-bit form.
                                    long offset = (isLinkData) ?
                                        BitConverter.ToInt64(new byte[] { buf_stco[(i * 2) + 8 + 7], buf_stco[(i * 2) + 8 + 6], buf_stco[(i * 2) + 8 + 5], buf_stco[(i * 2) + 8 + 4], buf_stco[(i * 2) + 8 + 3], buf_stco[(i * 2) + 8 + 2], buf_stco[(i * 2) + 8 + 1], buf_stco[(i * 2) + 8 + 0] }, 0) :
                                        BitConverter.ToUInt32(new byte[] { buf_stco[(i) + 8 + 3], buf_stco[(i) + 8 + 2], buf_stco[(i) + 8 + 1], buf_stco[i + 8 + 0] }, 0);
                                    int size = BitConverter.ToInt32(new byte[] { buf_stsz[i + 12 + 3], buf_stsz[i + 12 + 2], buf_stsz[i + 12 + 1], buf_stsz[i + 12 + 0] }, 0);
                                    // An offset or size outside the file ends the extraction with
                                    // "" instead of reading past the end.
                                    if (offset < 0 || offset > fs2.Length || size < 0 || size > fs2.Length - offset)
                                    {
                                        return "";
                                    }
                                    fs2.Seek(offset, SeekOrigin.Begin);
                                    byte[] buf_tmp = new byte[size];
                                    fs2.Read(buf_tmp, 0, size);
                                    string str_nmea = System.Text.Encoding.ASCII.GetString(buf_tmp);
                                    sb.AppendLine(str_nmea);
                                }
                            }
                            // Each stco handled this way appends its samples to the file, one line
                            // per sample.
                            File.AppendAllText(outFilePath, sb.ToString());
                        }
                        catch (Exception)
                        {
                            return "";
                        }
                    }
                    else
                    {
                        //次BOXにスキップする
                        if (boxSize > 0)
                        {
                            // Other boxes are skipped by their body length. This includes an hdlr
                            // of another size, and an stsz or stco outside a GPS track.
                            fs.Seek(boxSize - 8, SeekOrigin.Current);
                        }
                    }
                }
            }
            return outFilePath;
        }

        private static bool isBoxBodyInStream(FileStream fs, long boxSize)
        {
            // True when the body length is zero or more, fits in an int for the read buffer, and
            // fits in the bytes left after the current position. Example: boxSize 4000 at position
            // 100 of a 3000-byte file fails.
            long bodySize = boxSize - 8;
            return boxSize >= 8 && bodySize <= int.MaxValue && bodySize <= fs.Length - fs.Position;
        }

        /// <summary>
        /// Reads a box header. It returns the number of bytes read, and less than 8 means end of
        /// file. boxSize is the full box size including the header, less the 8 bytes of a 64-bit
        /// size field.
        /// </summary>
        private static int readMP4BOXInfo(FileStream fs, int bufPos, ref long boxSize, ref string typestr)
        {
            byte[] buf = new byte[8];
            int bytesRead = fs.Read(buf, bufPos, 8);
            if (bytesRead < 8)
            {
                return bytesRead;
            }

            //BOXサイズ取得
            byte[] buf_int = new byte[8];
            byte[] buf_type = new byte[4];
            // The 32-bit big-endian size is reversed into the low four bytes of an 8-byte buffer
            // whose upper bytes are zero. It therefore reads as an unsigned value of up to
            // 4294967295.
            buf_int[0] = buf[3];
            buf_int[1] = buf[2];
            buf_int[2] = buf[1];
            buf_int[3] = buf[0];
            buf_int[4] = 0x00;
            buf_int[5] = 0x00;
            buf_int[6] = 0x00;
            buf_int[7] = 0x00;
            buf_type[0] = buf[4];
            buf_type[1] = buf[5];
            buf_type[2] = buf[6];
            buf_type[3] = buf[7];
            boxSize = BitConverter.ToInt64(buf_int, 0);
            typestr = System.Text.Encoding.ASCII.GetString(buf_type);
            // A size of 1 means a 64-bit size follows the type. It is read here, making the header
            // 16 bytes.
            if (boxSize == 1)
            {
                bytesRead = fs.Read(buf, bufPos, 8);
                if (bytesRead < 8)
                {
                    return bytesRead;
                }
                //BOXサイズ取得
                buf_int[0] = buf[7];
                buf_int[1] = buf[6];
                buf_int[2] = buf[5];
                buf_int[3] = buf[4];
                buf_int[4] = buf[3];
                buf_int[5] = buf[2];
                buf_int[6] = buf[1];
                buf_int[7] = buf[0];
                // The 8 bytes of the 64-bit size are taken off, so boxSize - 8 is the body
                // length for both header forms.
                boxSize = BitConverter.ToInt64(buf_int, 0) - 8;
            }
            return bytesRead;
        }
    }
}
