/*
 * Draws the course of the current project onto the image file SampImag.jpg and saves it back as
 * JPEG. FromImageImage loads a copy of the image, clears it to white, prepares scale data and,
 * when the project names a course file, hands a Graphics on the copy to drawCourceData. That
 * method reads the course in numbered chunks until one comes back empty, sets the scale from the
 * first chunk, draws each chunk in gray and collects the points and the west and south hemisphere
 * flags into prjData.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Microsoft.Reporting;
using Microsoft.Reporting.WinForms;
using GPSLoggerVideoLink3.Data;
using GPSLoggerVideoLink3.Common;

namespace GPSLoggerVideoLink3
{
    class PrintOut_Course
    {
        /// <summary>
        /// Replaced by a new ProjectData on each FromImageImage call, so the trajectory and flags
        /// gathered by drawCourceData start from that new object.
        /// </summary>
        ProjectData prjData;

        private System.Drawing.Graphics gr;
        public void FromImageImage()
        {
            // 印刷印刷データクラスを取得する（データクラスで作成しないことに対戦無し）
            prjData = new ProjectData();
            
            // 画像ファイルを作成する。
            // A copy is drawn on, so the file is not held open and can be written back below.
            Image imgInp;
            // The relative name is resolved against the current working directory, and the same
            // file is overwritten below.
            using (Image loaded = Image.FromFile("SampImag.jpg"))
            {
                imgInp = new Bitmap(loaded);
            }

            SolidBrush TextBrushBack = new SolidBrush(Color.White);
            
            // Everything drawn goes onto imgInp in memory, which is written back to the file at
            // the end.
            gr = Graphics.FromImage(imgInp);

            // 白で画面クリア
            gr.FillRectangle(TextBrushBack, 0, 0, 1000, 1000);

            // コースの表示を行う
            DrawGPSBaseData drawGPSBaseData = GPSDrawData.drawBaseData_Initialize();

            // 初期化が終わったらコースデータの登録処理へ
            if (prjData.courseFilePath != "")
            {
                // Skipped when courseFilePath is empty, leaving a white image to be saved.
                drawCourceData(prjData.courseFilePath, gr, drawGPSBaseData);
            }

            // Disposed after drawing and before saving, so all drawing is finished when the bitmap
            // is written.
            gr.Dispose();

            // 画像の保存
            using (FileStream tempfile = System.IO.File.Create("SampImag.jpg"))
            {
                if (tempfile != null)
                {
                    // File.Create truncates the existing file, and the bitmap is written as JPEG
                    // whatever format it was loaded from.
                    imgInp.Save(tempfile, ImageFormat.Jpeg);
                    tempfile.Close();
                }
            }
            imgInp.Dispose();
            TextBrushBack.Dispose();

        }
        private void drawCourceData(String path, Graphics gr, DrawGPSBaseData drawGPSBaseData)
        {
            // コースデータを取得する
            Pen penTrajectory = new Pen(Color.Gray, 1);
            // Chunk number passed to the readers, starting at 1; the loop ends only when a reader
            // returns an empty list for it.
            int rc = 1;
            while (true)
            {
                ArrayList alTrajectory;
                // The extension test ignores case: .crs and .CRS both use readCRS, and every other
                // extension is read as CSV.
                if (Path.GetExtension(path).ToUpper().Equals(".CRS"))
                {
                    alTrajectory = GPSReadData.readCRS(path, rc);
                }
                else
                {
                    alTrajectory = GPSReadData.readCSV(path, rc);
                }

                // 取得したデータがなくなったら終了
                if (alTrajectory.Count <= 0)
                {
                    break;
                }

                // Reset for each chunk; the draw calls may set them through ref, and prjData
                // copies only true values, so once any chunk sets a flag it stays set.
                bool isWestLongitude = false;
                bool isSouthLatitude = false;
                // １ファイルのみ読み込んだらスケールを調整する。
                if (rc <= 1)
                {
                    // Only chunk 1 computes the scale, so later chunks are drawn with that same
                    // scale.
                    drawGPSBaseData = GPSDrawData.getDrawBaseData(gr, alTrajectory, drawGPSBaseData, 0, 1, false, ref isWestLongitude, ref isSouthLatitude);
                    // Cleared once before the first AddRange, so the list holds only this file's
                    // points, in chunk order.
                    this.prjData.courseTrajectory.Clear();
                }
                GPSDrawData.DrawCause(alTrajectory, gr, penTrajectory, drawGPSBaseData, ref isWestLongitude, ref isSouthLatitude);
                rc++;
                if (isWestLongitude == true)
                {
                    prjData.isWestLongitude = isWestLongitude;
                }
                if (isSouthLatitude == true)
                {
                    prjData.isSouthLatitude = isSouthLatitude;
                }
                this.prjData.courseTrajectory.AddRange(alTrajectory);
            }
            penTrajectory.Dispose();
        }

        private DrawGPSBaseData pDrowGPSBaseData = new DrawGPSBaseData();


    }
}
