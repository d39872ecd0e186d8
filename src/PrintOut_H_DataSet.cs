/*
 * Turns lap rows, each a string array, into a PrintOut_H_Data dataset with one TableH row per lap,
 * adding color flags that mark the best values. It first asks GPSLapDataControlForm.getBestLap for
 * the row index of the best lap, the best speed and each of the ten sectors, then copies columns 2
 * to 18 of every row and sets each flag by comparing the row index with those best indices.
 * Sectors marked unused in the first row get no best index. GPSPrintOut binds the result to both
 * of its report layouts.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using GPSLoggerVideoLink3.Common;
using GPSLoggerVideoLink3.Controls;

namespace GPSLoggerVideoLink3
{
    class PrintOut_H_DataSet
    {
        public PrintOut_H_Data Get(ArrayList alDataList)
        {
            int iLoop = 0;

            PrintOut_H_Data TT = new PrintOut_H_Data();

            if (alDataList.Count <= 0)
            {
                // Returning here also keeps alDataList[0] below from being read on an empty list.
                return null;
            }

            // 各ベスト記録の行を取得する
            int iBestLapRow = GPSLapDataControlForm.getBestLap(alDataList, 0);
            // Each best is a single row index, so at most one row per column is marked even when
            // values tie.
            int iBestSpeedRow = GPSLapDataControlForm.getBestLap(alDataList, -1);
            // -1 matches no loop index, since iLoop starts at 0, so a sector left at -1 marks no
            // row.
            int iBestSector1Row = -1, iBestSector2Row = -1, iBestSector3Row = -1, iBestSector4Row = -1;
            int iBestSector5Row = -1, iBestSector6Row = -1, iBestSector7Row = -1, iBestSector8Row = -1;
            int iBestSector9Row = -1, iBestSector10Row = -1;
            // Only the first row is checked. The marker NO_SECTOR (seven spaces then a dash)
            // means the sector is unused, and its best row stays -1 so no row is highlighted. The
            // index passed is the column number plus one.
            if (((String[])alDataList[0])[9].Equals(GPSAnalyze.NO_SECTOR) == false)
            {
                // For example, sector 1 reads column 9 and passes 10.
                iBestSector1Row = GPSLapDataControlForm.getBestLap(alDataList, 10);
            }
            if (((String[])alDataList[0])[10].Equals(GPSAnalyze.NO_SECTOR) == false)
            {
                iBestSector2Row = GPSLapDataControlForm.getBestLap(alDataList, 11);
            }
            if (((String[])alDataList[0])[11].Equals(GPSAnalyze.NO_SECTOR) == false)
            {
                iBestSector3Row = GPSLapDataControlForm.getBestLap(alDataList, 12);
            }
            if (((String[])alDataList[0])[12].Equals(GPSAnalyze.NO_SECTOR) == false)
            {
                iBestSector4Row = GPSLapDataControlForm.getBestLap(alDataList, 13);
            }
            if (((String[])alDataList[0])[13].Equals(GPSAnalyze.NO_SECTOR) == false)
            {
                iBestSector5Row = GPSLapDataControlForm.getBestLap(alDataList, 14);
            }
            if (((String[])alDataList[0])[14].Equals(GPSAnalyze.NO_SECTOR) == false)
            {
                iBestSector6Row = GPSLapDataControlForm.getBestLap(alDataList, 15);
            }
            if (((String[])alDataList[0])[15].Equals(GPSAnalyze.NO_SECTOR) == false)
            {
                iBestSector7Row = GPSLapDataControlForm.getBestLap(alDataList, 16);
            }
            if (((String[])alDataList[0])[16].Equals(GPSAnalyze.NO_SECTOR) == false)
            {
                iBestSector8Row = GPSLapDataControlForm.getBestLap(alDataList, 17);
            }
            if (((String[])alDataList[0])[17].Equals(GPSAnalyze.NO_SECTOR) == false)
            {
                iBestSector9Row = GPSLapDataControlForm.getBestLap(alDataList, 18);
            }
            // If row 0 holds NO_SECTOR in column 17, iBestSector9Row stays -1 and every row gets
            // isBestSector9 set to Black.
            if (((String[])alDataList[0])[18].Equals(GPSAnalyze.NO_SECTOR) == false)
            {
                iBestSector10Row = GPSLapDataControlForm.getBestLap(alDataList, 19);
            }

            TT.Clear();	//	初期化（使いまわされるとExceptionになってしまうから）
            for (iLoop = 0; iLoop < alDataList.Count; iLoop++)
            {
                PrintOut_H_Data.TableHRow Row = (PrintOut_H_Data.TableHRow)TT.TableH.NewRow();
                // Each entry must be a String[] with at least 19 elements, indices 0 to 18, or the
                // cast or indexing throws; columns 0 and 1 are not copied.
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
                Row.sectorTime4 = DataS[12].ToString(); // セクターラインタイム4
                Row.sectorTime5 = DataS[13].ToString(); // セクターラインタイム5
                Row.sectorTime6 = DataS[14].ToString(); // セクターラインタイム6
                Row.sectorTime7 = DataS[15].ToString(); // セクターラインタイム7
                Row.sectorTime8 = DataS[16].ToString(); // セクターラインタイム8
                Row.sectorTime9 = DataS[17].ToString(); // セクターラインタイム9
                // Column 18 holds sector 10, the last column read.
                Row.sectorTime10 = DataS[18].ToString(); // セクターラインタイム10
                // ベストラップ
                if (iBestLapRow == iLoop)
                {
                    // The best lap row gets LightPink; all others get an empty string rather than
                    // a color name, unlike the flags below.
                    Row.isBestLap = "LightPink";
                }
                else
                {
                    Row.isBestLap = "";
                }
                // ベスト速度
                if (iBestSpeedRow == iLoop)
                {
                    // The best speed row gets Red and every other row Black; the ten sector flags
                    // follow the same rule.
                    Row.isBestSpeed = "Red";
                }
                else
                {
                    Row.isBestSpeed = "Black";
                }
                // ベスト セクター1
                if (iBestSector1Row == iLoop)
                {
                    Row.isBestSector1 = "Red";
                }
                else
                {
                    Row.isBestSector1 = "Black";
                }
                // ベスト セクター2
                if (iBestSector2Row == iLoop)
                {
                    Row.isBestSector2 = "Red";
                }
                else
                {
                    Row.isBestSector2 = "Black";
                }
                // ベスト セクター3
                if (iBestSector3Row == iLoop)
                {
                    Row.isBestSector3 = "Red";
                }
                else
                {
                    Row.isBestSector3 = "Black";
                }
                // ベスト セクター4
                if (iBestSector4Row == iLoop)
                {
                    Row.isBestSector4 = "Red";
                }
                else
                {
                    Row.isBestSector4 = "Black";
                }
                // ベスト セクター5
                if (iBestSector5Row == iLoop)
                {
                    Row.isBestSector5 = "Red";
                }
                else
                {
                    Row.isBestSector5 = "Black";
                }
                // ベスト セクター6
                if (iBestSector6Row == iLoop)
                {
                    Row.isBestSector6 = "Red";
                }
                else
                {
                    Row.isBestSector6 = "Black";
                }
                // ベスト セクター7
                if (iBestSector7Row == iLoop)
                {
                    Row.isBestSector7 = "Red";
                }
                else
                {
                    Row.isBestSector7 = "Black";
                }
                // ベスト セクター8
                if (iBestSector8Row == iLoop)
                {
                    Row.isBestSector8 = "Red";
                }
                else
                {
                    Row.isBestSector8 = "Black";
                }
                // ベスト セクター9
                if (iBestSector9Row == iLoop)
                {
                    Row.isBestSector9 = "Red";
                }
                else
                {
                    Row.isBestSector9 = "Black";
                }
                // ベスト セクター10
                if (iBestSector10Row == iLoop)
                {
                    // Sector 10 is the last flag; if it is unused its best index is -1 and this
                    // branch never runs.
                    Row.isBestSector10 = "Red";
                }
                else
                {
                    Row.isBestSector10 = "Black";
                }
                // EndEdit commits the values set since BeginEdit before the row is added to the
                // table.
                Row.EndEdit();
                TT.TableH.Rows.Add(Row);
            }

            // TT is created on each call, so no rows from an earlier call remain in it.
            return TT;
        }
    }
}
