/*
 * Exercises the lap list form and its printing. It covers best-lap selection over hand-made rows,
 * the grids filled from a split two-log project and flag clicks written back to the project. It
 * also checks that start-lap and start-sector choices carry into the graph window and that both
 * report layouts reach the report viewer. The row helper builds 19-slot rows with lap time in
 * column 6, speed in 7 and ten sector slots from 9. The window tests open the main window with
 * TrackMaker.splitWindow and the lap list from it. They close every form they open, including the
 * report windows each print leaves open.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GPSLoggerVideoLink3.Common;
using GPSLoggerVideoLink3.Controls;
using GPSLoggerVideoLink3.Properties;
using GPSLoggerVideoLink3.Window;
using Microsoft.Reporting.WinForms;
using Xunit;

namespace GPSLoggerVideoLink3.Tests
{
    public class LapListTests
    {
        private static string[] row(string lapTime, string speed, params string[] sectors)
        {
            string[] result = Enumerable.Repeat("", 19).ToArray();
            result[6] = lapTime;
            result[7] = speed;
            for (int j = 0; j < 10; j++)
            {
                // Slots past the sectors given read NO_SECTOR; the first row below passes
                // "0:31.000" and "" so slot 10 keeps the empty string while slots 11 to 18 read
                // NO_SECTOR.
                result[9 + j] = (j < sectors.Length) ? sectors[j] : GPSAnalyze.NO_SECTOR;
            }
            return result;
        }

        [Fact]
        public void getBestLap_modesPickTheirColumnsFirstOfEqualRowsAndSkipMissingSectors()
        {
            ArrayList rows = new ArrayList
            {
                row("1:02.500", "120.5", "0:31.000", ""),
                row("1:01.900", "130.0", "0:30.500", "0:31.500"),
                row("1:01.900", "130.0", "0:30.400", "0:31.600"),
            };
            // Rows 1 and 2 tie on lap time 1:01.900 and speed 130.0, so modes 0 and -1 both expect
            // row 1, the first of the equal rows.
            Assert.Equal(1, GPSLapDataControlForm.getBestLap(rows, 0));
            Assert.Equal(1, GPSLapDataControlForm.getBestLap(rows, -1));
            // Mode 10 reads slot 9, where row 2's 0:30.400 is lowest; mode 11 reads slot 10, where
            // row 0's empty time is passed over and row 1's 0:31.500 wins; mode 12 reads slot 11,
            // NO_SECTOR in every row, so no lap is found.
            Assert.Equal(2, GPSLapDataControlForm.getBestLap(rows, 10));
            Assert.Equal(1, GPSLapDataControlForm.getBestLap(rows, 11));
            Assert.Equal(-1, GPSLapDataControlForm.getBestLap(rows, 12));
            Assert.Equal(-1, GPSLapDataControlForm.getBestLap(new ArrayList(), 0));
        }

        /// <summary>
        /// Clicks a cell of a grid as the mouse does.
        /// </summary>
        private static void click(DataGridView grid, int row, int column)
        {
            // GetCellDisplayRectangle returns an empty rectangle for a cell that is not displayed,
            // which would put the click at the grid's top-left corner.
            Rectangle cell = grid.GetCellDisplayRectangle(column, row, false);
            MouseEventArgs mouse = new MouseEventArgs(MouseButtons.Left, 1, cell.X + cell.Width / 2, cell.Y + cell.Height / 2, 0);
            // The four handlers are raised in the order a real left click raises them, all at the
            // cell's centre.
            Reach.call(grid, "OnMouseDown", mouse);
            Reach.call(grid, "OnMouseUp", mouse);
            Reach.call(grid, "OnClick", mouse);
            Reach.call(grid, "OnMouseClick", mouse);
        }

        [Fact]
        public void lapList_showsTheLapsMarksTheBestAndWritesTheFlagsBack()
        {
            MainWindow window = TrackMaker.splitWindow(TrackMaker.newFolder());
            GPSLapDataControlForm form = window.openLapList();

            ArrayList rows = form.getLapListRows(true);
            Assert.Equal(3, rows.Count);
            string[] first = (string[])rows[0];
            Assert.Equal("True", first[0]);
            Assert.Equal("1", first[3]);
            Assert.Equal(((string[])window.prjData.lapDataList[0])[6], first[6]);
            Assert.NotEqual(GPSAnalyze.NO_SECTOR, first[10]);
            Assert.Equal(GPSAnalyze.NO_SECTOR, first[11]);
            Assert.Equal(3, form.gridMain.Rows.Count);
            Assert.Equal(3, form.gridSub.Rows.Count);
            string[][] shown = rows.Cast<string[]>().ToArray();
            // Min over the lap-time strings compares text, which follows time order for times
            // written in one format such as 1:01.900; the fastest row is found by the largest
            // parsed speed instead.
            int best = Array.FindIndex(shown, r => r[6] == shown.Min(o => o[6]));
            int fastest = Array.FindIndex(shown, r => double.Parse(r[7]) == shown.Max(o => double.Parse(o[7])));
            Assert.Equal(Color.LightPink, form.gridMain.Rows[best].Cells[6].Style.BackColor);
            Assert.Equal(Color.Red, form.gridMain.Rows[fastest].Cells[7].Style.ForeColor);

            // A click on a flag is written at once.
            click(form.gridMain, 0, 0);
            // Clicking row 0's flag in the main grid sets both of log 1's lap 0 output flags to
            // False; clicking column 1 of row 1 in the sub grid leaves both of log 2's lap 1 flags
            // True.
            Assert.Equal(new[] { "False", "False" }, (string[])window.prjData.lapDataOutputList[0]);
            click(form.gridSub, 1, 1);
            Assert.Equal(new[] { "True", "True" }, (string[])window.prjData.lapDataOutputList2[1]);

            // Ticked, log 1's first lap is the formation lap, numbered 0.
            form.startLapBoxMain.Checked = true;
            // Ticking the box renumbers log 1's laps so the first reads 0 and the second 1, while
            // log 2's first lap still reads 1.
            Assert.Equal("0", form.gridMain.Rows[0].Cells[3].Value);
            Assert.Equal("1", ((string[])form.getLapListRows(true)[1])[3]);
            Assert.Equal("1", form.gridSub.Rows[0].Cells[3].Value);

            // The graph window now opens on the first lap still output, at the start sector.
            form.startSectorBox.SelectedIndex = 1;
            // Sector index 1 is stored both on the window and in the project data; the graph then
            // opens on lap 1, log 1's first lap still output after the click above, playing from
            // column 33 of sectorDataList[1].
            Assert.Equal(1, window.startSector);
            Assert.Equal(1, window.prjData.startSector);
            GPSGraphWindow graph = window.openGraph();
            Assert.Equal(1, graph.currentLap);
            Assert.Equal(1, ((ComboBox)graph.Controls.Find("comboBox1", true).First()).SelectedIndex);
            Assert.Equal(int.Parse(((string[])window.prjData.sectorDataList[1])[33]), graph.PlayPoint);
            Assert.Equal("LAP:1", Reach.field<Label>(graph, "label5").Text);
            Assert.Equal("LAP:1", Reach.field<Label>(graph, "label6").Text);
            graph.Close();
            form.Close();
            window.Close();
        }

        [Fact]
        public void print_bothLayoutsReachTheReportWindowWithRowsTitlesAndMarks()
        {
            MainWindow window = TrackMaker.splitWindow(TrackMaker.newFolder(), false);
            GPSLapDataControlForm form = window.openLapList();
            // The reports are looked up beside the running program, here the test host.
            string programFolder = Path.GetDirectoryName(Application.ExecutablePath);
            foreach (string report in new[] { "PrintOut.rdlc", "PrintOut_H.rdlc" })
            {
                // Application.ExecutablePath is the test host, so both report definitions are
                // copied beside it from the test output folder, overwriting any earlier copy.
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, report), Path.Combine(programFolder, report), true);
            }

            // print(false) is expected to use PrintOut.rdlc with data set DataSetLapTime, and
            // print(true) PrintOut_H.rdlc with DataSet1.
            form.print(false);
            ReportViewer viewer = form.printOut.rptViewer;
            Assert.EndsWith("PrintOut.rdlc", viewer.printWindow.Text);
            Assert.Contains(viewer.LocalReport.Parameters, p => p.Name == "ReportParameter_HeaderTitle5" && p.Values[0] == Resources.GPS_Report_Time);
            System.Data.DataTable table = (System.Data.DataTable)viewer.LocalReport.DataSources[0].Value;
            Assert.Equal("DataSetLapTime", viewer.LocalReport.DataSources[0].Name);
            Assert.Equal(3, table.Rows.Count);
            Assert.Single(table.Rows.Cast<System.Data.DataRow>(), r => (string)r["isBestLap"] == "LightPink");

            form.print(true);
            viewer = form.printOut.rptViewer;
            Assert.EndsWith("PrintOut_H.rdlc", viewer.printWindow.Text);
            Assert.Equal("DataSet1", viewer.LocalReport.DataSources[0].Name);
            Assert.Contains(viewer.LocalReport.Parameters, p => p.Name == "ReportParameter_HeaderTitle17");
            table = (System.Data.DataTable)viewer.LocalReport.DataSources[0].Value;
            // In the second layout exactly one row is Red for speed and one for sector 2, while
            // sector 3, with no time in any lap, stays Black in every row.
            Assert.Single(table.Rows.Cast<System.Data.DataRow>(), r => (string)r["isBestSpeed"] == "Red");
            Assert.Single(table.Rows.Cast<System.Data.DataRow>(), r => (string)r["isBestSector2"] == "Red");
            Assert.All(table.Rows.Cast<System.Data.DataRow>(), r => Assert.Equal("Black", r["isBestSector3"]));

            // The viewer is reused: each print opens one report window.
            form.print(false);
            // PrintDialog makes a new window on every call and none is closed between prints, so
            // three windows end in .rdlc: two from the prints above and one from this one.
            Form[] reports = Application.OpenForms.Cast<Form>().Where(f => f.Text.EndsWith(".rdlc")).ToArray();
            Assert.Equal(3, reports.Length);
            foreach (Form report in reports)
            {
                report.Close();
            }
            form.Close();
            window.Close();
        }

        [Fact]
        public void print_withoutLaps_saysSo()
        {
            MainWindow window = TrackMaker.splitWindow(TrackMaker.newFolder(), false);
            GPSLapDataControlForm form = window.openLapList();
            // The laps are cleared after the form has opened, so print finds no laps and the
            // message label is expected to show GPS_ErrorMsg_NoPrintData.
            window.prjData.lapDataList.Clear();

            form.print(true);

            Assert.Equal(Resources.GPS_ErrorMsg_NoPrintData, form.messageLabel.Text);
            form.Close();
            window.Close();
        }

        [Fact]
        public void printTables_copyTheRowsAndEmptyListsGiveNoTable()
        {
            ArrayList rows = new ArrayList { row("1:00.000", "100.0", "0:30.000", "0:30.000") };
            ((string[])rows[0])[2] = "log";
            ((string[])rows[0])[3] = "1";
            // Get copies the one row into Table1, where slot 2 appears as name and the NO_SECTOR
            // that row() wrote into slot 11 appears as sectorTime3.
            PrintOut_Data four = new PrintOut_DataSet().Get(rows);
            Assert.Equal("log", ((PrintOut_Data.Table1Row)four.Table1.Rows[0]).name);
            Assert.Equal(GPSAnalyze.NO_SECTOR, ((PrintOut_Data.Table1Row)four.Table1.Rows[0]).sectorTime3);

            // Both data-set builders give null for an empty list, not an empty table.
            Assert.Null(new PrintOut_DataSet().Get(new ArrayList()));
            Assert.Null(new PrintOut_H_DataSet().Get(new ArrayList()));
        }
    }
}
