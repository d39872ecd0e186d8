/*
 * Turns lap rows, each a string array, into a PrintOut_Data dataset with one Table1 row per lap,
 * copying columns 2 to 11 (name, lap number, date, times, speed, distance and three sector times);
 * columns 0 and 1 are not used.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace GPSLoggerVideoLink3
{
    class PrintOut_DataSet
    {
        public PrintOut_Data Get(ArrayList alDataList)
        {
            int iLoop = 0;

            PrintOut_Data TT = new PrintOut_Data();

            if (alDataList.Count <= 0)
            {
                // An empty list gives null instead of an empty dataset, so callers must check for
                // it.
                return null;
            }

            TT.Clear();	//	初期化（使いまわされるとExceptionになってしまうから）
            for (iLoop = 0; iLoop < alDataList.Count; iLoop++)
            {
                PrintOut_Data.Table1Row Row = (PrintOut_Data.Table1Row)TT.Table1.NewRow();
                // Each entry must be a String[] with at least 12 elements, or the cast or indexing
                // throws.
                String[] DataS = (String[])alDataList[iLoop];
                Row.BeginEdit();
                Row.name = DataS[2].ToString();// 名称
                Row.no = DataS[3].ToString();// ラップ順
                Row.date = DataS[4].ToString();// 日付
                Row.datetime = DataS[5].ToString();// 時刻（ｈ：ｍ：ｓ）
                Row.time = DataS[6].ToString();// 時刻（ｍ：ｓ．ｍｍｍ）
                Row.speed = DataS[7].ToString();// 最高速度
                Row.distance = DataS[8].ToString(); // 走行距離
                Row.sectorTime1 = DataS[9].ToString(); // セクターラインタイム1
                Row.sectorTime2 = DataS[10].ToString(); // セクターラインタイム2
                Row.sectorTime3 = DataS[11].ToString(); // セクターラインタイム3
                Row.EndEdit();
                TT.Table1.Rows.Add(Row);
            }

            return TT;
        }
    }
}
