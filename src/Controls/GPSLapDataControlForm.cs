/*
 * Builds one grid for each log from the rows getLapListRows assembles out of the project's lap,
 * output-flag and sector lists, then marks each grid's best lap time, max speed and sector times
 * through getBestLap. Ticking a row's output or compare box is written back into the project's
 * output list by writeFlag. The formation-lap boxes store their flag and renumber column 3 in
 * place. The start-sector box writes its index into both the project and the main window. The two
 * print commands hand log 1's rows to GPSPrintOut, and the lower grid's panel is collapsed when
 * log 2 has no laps.
 */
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
        public ProjectData prjData;
        private MainWindow mainWindow;
        public DataGridView gridMain;
        public DataGridView gridSub;
        public ComboBox startSectorBox = new ComboBox();
        /// <summary>
        /// Ticked, the first lap of log 1 (log 2) is the formation lap, numbered 0.
        /// </summary>
        public CheckBox startLapBoxMain = new CheckBox();
        public CheckBox startLapBoxSub = new CheckBox();
        /// <summary>
        /// Gets its report viewer in the constructor, before either print button can reach it.
        /// </summary>
        internal GPSPrintOut printOut = new GPSPrintOut();
        /// <summary>
        /// Shows the message print leaves when log 1 has no rows.
        /// </summary>
        public Label messageLabel = new Label();

        public GPSLapDataControlForm(ProjectData prjData, MainWindow mainWindow)
        {
            this.prjData = prjData;
            this.mainWindow = mainWindow;
            printOut.rptViewer = new Microsoft.Reporting.WinForms.ReportViewer();
            Text = Resources.GPS_LapList_GroupBox1;
            ClientSize = new Size(1000, 500);

            FlowLayoutPanel commands = new FlowLayoutPanel();
            commands.Dock = DockStyle.Top;
            commands.Height = 32;
            Label startSectorLabel = new Label();
            startSectorLabel.Text = Resources.GPS_LapList_Label_StartSector;
            startSectorLabel.AutoSize = true;
            commands.Controls.Add(startSectorLabel);
            startSectorBox.DropDownStyle = ComboBoxStyle.DropDownList;
            // Filled before the handler is attached, so setting the selected index here does not
            // write back into prjData or mainWindow.
            fillStartSector();
            startSectorBox.SelectedIndexChanged += new EventHandler(startSectorBox_SelectedIndexChanged);
            commands.Controls.Add(startSectorBox);
            addButton(commands, Resources.GPS_FileMenuFile_Print, new EventHandler(printButton_Click));
            addButton(commands, Resources.GPS_Report_Title, new EventHandler(printTenButton_Click));
            messageLabel.AutoSize = true;
            commands.Controls.Add(messageLabel);

            SplitContainer grids = new SplitContainer();
            grids.Dock = DockStyle.Fill;
            grids.Orientation = Orientation.Horizontal;
            // The two grid fields are only assigned after createGrid returns, so the handler
            // attached inside it must not compare against gridMain during the build; it does not
            // fire until rows exist and a value changes.
            gridMain = createGrid(grids.Panel1, Resources.GPS_LapList_Label_Main, true, startLapBoxMain);
            gridSub = createGrid(grids.Panel2, Resources.GPS_LapList_Label_Sub, false, startLapBoxSub);
            // The lower grid is still built when log 2 has no laps; it just has no rows and its
            // panel stays hidden.
            grids.Panel2Collapsed = prjData.lapDataList2.Count == 0;
            // Added last, the command panel is docked first and takes the top strip, so the
            // filling split container gets only the space below it.
            Controls.Add(grids);
            Controls.Add(commands);
        }

        private void addButton(Control parent, string text, EventHandler handler)
        {
            Button button = new Button();
            button.Text = text;
            button.AutoSize = true;
            button.Click += handler;
            parent.Controls.Add(button);
        }

        private void printButton_Click(object sender, EventArgs e)
        {
            print(false);
        }

        private void printTenButton_Click(object sender, EventArgs e)
        {
            print(true);
        }

        /// <summary>
        /// One item for each sector, as GPSGraphWindow.setStartSecotr fills its own box, or the
        /// default item when there are no sector lines.
        /// </summary>
        private void fillStartSector()
        {
            // With n sector lines there are n + 1 sectors: for example, 3 lines give 4 items.
            int sectorCount = (prjData.sectorLineInfo.Count == 0) ? 0 : prjData.sectorLineInfo.Count + 1;
            if (sectorCount == 0)
            {
                startSectorBox.Items.Add(Resources.GPS_LapList_ComboBox_Default);
            }
            for (int i = 0; i < sectorCount; i++)
            {
                // Each item's text comes from a resource whose name ends in the sector number,
                // from 1 up.
                startSectorBox.Items.Add(Resources.ResourceManager.GetString("GPS_LapList_Label_StartSector_SectorName" + (i + 1), Resources.Culture));
            }
            // A stored start sector beyond the items falls back to the first item.
            startSectorBox.SelectedIndex = (prjData.startSector < startSectorBox.Items.Count) ? prjData.startSector : 0;
        }

        private void startSectorBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The project and the main window are both kept in step with the box.
            prjData.startSector = startSectorBox.SelectedIndex;
            mainWindow.startSector = startSectorBox.SelectedIndex;
        }

        /// <summary>
        /// The lap list rows of log 1 (isMain) or log 2: output and compare flags (0, 1), the lap
        /// row's columns 2 to 8 with the lap number as shown (3), and sector times 1 to 10 (9 to
        /// 18), NO_SECTOR where the lap has no such sector.
        /// </summary>
        public ArrayList getLapListRows(bool isMain)
        {
            ArrayList lapDataList = isMain ? prjData.lapDataList : prjData.lapDataList2;
            ArrayList lapDataOutputList = isMain ? prjData.lapDataOutputList : prjData.lapDataOutputList2;
            ArrayList sectorDataList = isMain ? prjData.sectorDataList : prjData.sectorDataList2;
            // Without a formation lap, each stored number is raised by one, so a stored 0 shows as
            // 1; with a formation lap, a stored 0 stays 0.
            int lapAdjust = (isMain ? prjData.isExistsFormationLap : prjData.isExistsFormationLap2) ? 0 : 1;
            ArrayList rows = new ArrayList();
            for (int i = 0; i < lapDataList.Count; i++)
            {
                string[] lapData = (string[])lapDataList[i];
                // The output and sector lists are read at the same index as the lap list, so they
                // need at least as many entries.
                string[] output = (string[])lapDataOutputList[i];
                string[] sectorData = (string[])sectorDataList[i];
                string[] row = new string[19];
                row[0] = output[0];
                row[1] = output[1];
                // Seven values, columns 2 to 8, are copied as they stand; column 3 is then
                // replaced by the shown lap number.
                Array.Copy(lapData, 2, row, 2, 7);
                row[3] = (int.Parse(lapData[3]) + lapAdjust).ToString();
                for (int j = 0; j < 10; j++)
                {
                    // With 2 sector lines, j from 0 to 2 takes the lap's sector times (a null
                    // becomes empty text), and j from 3 to 9 gets NO_SECTOR.
                    row[9 + j] = (j <= prjData.sectorLineInfo.Count) ? (sectorData[j] ?? "") : GPSAnalyze.NO_SECTOR;
                }
                rows.Add(row);
            }
            return rows;
        }

        private DataGridView createGrid(Control parent, string title, bool isMain, CheckBox startLapBox)
        {
            Label label = new Label();
            label.Text = title;
            label.Dock = DockStyle.Top;
            DataGridView grid = new DataGridView();
            grid.Dock = DockStyle.Fill;
            grid.AllowUserToAddRows = false;
            grid.RowHeadersVisible = false;
            // The first two columns are check boxes for the output and compare flags; all later
            // columns are read-only text, so only the flags can be edited.
            grid.Columns.Add(new DataGridViewCheckBoxColumn());
            grid.Columns.Add(new DataGridViewCheckBoxColumn());
            string[] headers = { Resources.GPS_LapList_Item_Master, Resources.GPS_LapList_Item_Diff, Resources.GPS_LapList_Item_DataName,
                                 Resources.GPS_LapList_Item_LapNo, Resources.GPS_LapList_Item_RecDate, Resources.GPS_LapList_Item_RecTime,
                                 Resources.GPS_LapList_Item_Time, Resources.GPS_LapList_Item_MaxSpeed, Resources.GPS_LapList_Item_Distance,
                                 Resources.GPS_LapList_Item_SectorTime1, Resources.GPS_LapList_Item_SectorTime2, Resources.GPS_LapList_Item_SectorTime3,
                                 Resources.GPS_LapList_Item_SectorTime4, Resources.GPS_LapList_Item_SectorTime5, Resources.GPS_LapList_Item_SectorTime6,
                                 Resources.GPS_LapList_Item_SectorTime7, Resources.GPS_LapList_Item_SectorTime8, Resources.GPS_LapList_Item_SectorTime9,
                                 Resources.GPS_LapList_Item_SectorTime10 };
            for (int i = 2; i < headers.Length; i++)
            {
                grid.Columns.Add("c" + i, "");
                grid.Columns[i].ReadOnly = true;
            }
            // Headers are set once all 19 columns exist, including the two check box columns.
            for (int i = 0; i < headers.Length; i++)
            {
                grid.Columns[i].HeaderText = headers[i];
            }
            ArrayList rows = getLapListRows(isMain);
            foreach (string[] row in rows)
            {
                object[] values = new object[row.Length];
                values[0] = GPSCommon.isTrue(row[0]);
                values[1] = GPSCommon.isTrue(row[1]);
                Array.Copy(row, 2, values, 2, row.Length - 2);
                grid.Rows.Add(values);
            }
            // markBest reads the same rows the grid was filled from, so its row indices match the
            // grid's.
            markBest(grid, rows);
            // Attached after the rows are added, so filling the grid does not call writeFlag.
            grid.CellContentClick += new DataGridViewCellEventHandler(grid_CellContentClick);
            grid.CellValueChanged += new DataGridViewCellEventHandler(grid_CellValueChanged);
            startLapBox.Text = Resources.GPS_LapList_Checkbox_StartLap;
            startLapBox.Dock = DockStyle.Top;
            // Checked is set before its handler is attached, so building the grid does not
            // renumber it; the Tag links the box to its grid.
            startLapBox.Checked = isMain ? prjData.isExistsFormationLap : prjData.isExistsFormationLap2;
            startLapBox.Tag = grid;
            startLapBox.CheckedChanged += new EventHandler(startLapBox_CheckedChanged);
            // Docking runs from the last added control: the label takes the top, the box sits
            // under it, and the grid fills the rest.
            parent.Controls.Add(grid);
            parent.Controls.Add(startLapBox);
            parent.Controls.Add(label);
            return grid;
        }

        /// <summary>
        /// A click on a flag's check box is committed at once, so that CellValueChanged writes
        /// it back on the click.
        /// </summary>
        private void grid_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            ((DataGridView)sender).CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        private void grid_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // The sender is compared with gridMain to choose log 1 or log 2.
            writeFlag(sender == gridMain, e.RowIndex, e.ColumnIndex, (DataGridView)sender);
        }

        /// <summary>
        /// Keeps the log's formation lap flag and numbers its laps again.
        /// </summary>
        private void startLapBox_CheckedChanged(object sender, EventArgs e)
        {
            CheckBox startLapBox = (CheckBox)sender;
            DataGridView grid = (DataGridView)startLapBox.Tag;
            bool isMain = (startLapBox == startLapBoxMain);
            if (isMain)
            {
                prjData.isExistsFormationLap = startLapBox.Checked;
            }
            else
            {
                prjData.isExistsFormationLap2 = startLapBox.Checked;
            }
            ArrayList rows = getLapListRows(isMain);
            for (int i = 0; i < rows.Count; i++)
            {
                // Only the lap-number cell changes; row i of the new list is written to row i of
                // the grid.
                grid.Rows[i].Cells[3].Value = ((string[])rows[i])[3];
            }
        }

        /// <summary>
        /// The best lap time gets a LightPink background, the best max speed and sector times red
        /// text.
        /// </summary>
        private void markBest(DataGridView grid, ArrayList rows)
        {
            int bestLap = getBestLap(rows, 0);
            if (bestLap >= 0)
            {
                grid.Rows[bestLap].Cells[6].Style.BackColor = Color.LightPink;
            }
            // Mode -1 picks the largest max speed, in column 7.
            int bestSpeed = getBestLap(rows, -1);
            if (bestSpeed >= 0)
            {
                grid.Rows[bestSpeed].Cells[7].Style.ForeColor = Color.Red;
            }
            for (int j = 0; j < 10; j++)
            {
                // Mode 10 + j reads column 9 + j, sector j + 1; for example, j = 2 reads column
                // 11, sector 3.
                int bestSector = getBestLap(rows, 10 + j);
                if (bestSector >= 0)
                {
                    grid.Rows[bestSector].Cells[9 + j].Style.ForeColor = Color.Red;
                }
            }
        }

        /// <summary>
        /// Writes a ticked or unticked output (column 0) or compare (column 1) flag back into the
        /// project.
        /// </summary>
        private void writeFlag(bool isMain, int row, int column, DataGridView grid)
        {
            // Header clicks (row -1) and every text column are ignored.
            if (row < 0 || column > 1)
            {
                return;
            }
            // The grid row index is used as the index into the output list, and the flag is stored
            // as the text "True" or "False".
            ArrayList lapDataOutputList = isMain ? prjData.lapDataOutputList : prjData.lapDataOutputList2;
            ((string[])lapDataOutputList[row])[column] = true.Equals(grid.Rows[row].Cells[column].Value) ? "True" : "False";
        }

        /// <summary>
        /// Prints log 1's laps with four sector columns, or with ten (isTenSectors).
        /// </summary>
        public void print(bool isTenSectors)
        {
            // Printing always uses log 1.
            ArrayList rows = getLapListRows(true);
            if (rows.Count == 0)
            {
                messageLabel.Text = Resources.GPS_ErrorMsg_NoPrintData;
                return;
            }
            if (isTenSectors)
            {
                printOut.Print_LapData_H(rows);
            }
            else
            {
                printOut.Print_LapData(rows);
            }
        }

        /// <summary>
        /// The row with the best value of a lap list (rows as getLapListRows gives): mode 0 the
        /// smallest lap time (column 6), -1 the largest max speed (7), 10 to 19 the smallest time
        /// in column mode - 1. Rows without a value are passed over, the first of equal rows
        /// wins, and -1 means no row has a value.
        /// </summary>
        public static int getBestLap(ArrayList rows, int mode)
        {
            // For example, mode 12 reads column 11.
            int column = (mode == 0) ? 6 : (mode == -1) ? 7 : mode - 1;
            int best = -1;
            // bestValue is only compared once a row has been taken, since best == -1 takes the
            // first valid row regardless.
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
                    // Speeds are negated so that the smallest value wins: 180.5 and 190 become
                    // -180.5 and -190, and 190 is taken. Times go through GPSCommon.getExactTime
                    // and are compared in seconds.
                    value = (mode == -1) ? -double.Parse(text, CultureInfo.InvariantCulture) : TimeSpan.Parse(GPSCommon.getExactTime(text), CultureInfo.InvariantCulture).TotalSeconds;
                }
                catch (FormatException)
                {
                    // A value that does not parse is passed over like an empty one.
                    continue;
                }
                // The strict comparison keeps the first of equal values.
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
