/*
 * Defines a typed DataSet holding one table, TableH, whose rows are lap entries with sector times
 * and best marks, all stored as strings. The table reuses the lap table base from PrintOut_Data
 * and hands it its own longer column list. It also overrides the row factory, so every row it
 * creates is a TableHRow. The row type adds string accessors for the columns from sectorTime4
 * onward, each reading and writing its cell by column name.
 */
using System;
using System.Data;

namespace GPSLoggerVideoLink3
{
    /// <summary>
    /// The lap list with ten sector times and the colours that mark the best values, as PrintOut_H_DataSet fills it.
    /// </summary>
    public class PrintOut_H_Data : DataSet
    {
        /// <summary>
        /// The field initializer creates the table before the constructor runs, so the constructor
        /// only has to register it; callers reach the rows through this field.
        /// </summary>
        public TableHDataTable TableH = new TableHDataTable();

        public PrintOut_H_Data()
        {
            DataSetName = "PrintOut_H_Data";
            Tables.Add(TableH);
        }

        /// <summary>
        /// The table of lap rows: the plain lap list's columns, seven more sectors and the marks.
        /// </summary>
        public class TableHDataTable : PrintOut_Data.Table1DataTable
        {
            /// <summary>
            /// Hides the base list with new; this array, passed on by the constructor, decides
            /// which columns TableH gets and in what order. Its 29 names are seven leading lap
            /// columns, ten sector times, the lap and speed marks, then ten sector marks. Renaming
            /// a column here means renaming the string inside its accessor as well.
            /// </summary>
            public static readonly new string[] columnNames = { "name", "no", "date", "datetime", "time", "speed", "distance", "sectorTime1", "sectorTime2", "sectorTime3", "sectorTime4", "sectorTime5", "sectorTime6", "sectorTime7", "sectorTime8", "sectorTime9", "sectorTime10", "isBestLap", "isBestSpeed", "isBestSector1", "isBestSector2", "isBestSector3", "isBestSector4", "isBestSector5", "isBestSector6", "isBestSector7", "isBestSector8", "isBestSector9", "isBestSector10" };

            public TableHDataTable() : base("TableH", columnNames)
            {
            }

            /// <summary>
            /// This override and NewRowFromBuilder together make the DataTable machinery build
            /// TableHRow objects, so a row from NewRow can be cast to TableHRow.
            /// </summary>
            protected override Type GetRowType()
            {
                return typeof(TableHRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new TableHRow(builder);
            }
        }

        /// <summary>
        /// Rows come only from TableHDataTable through its builder, since the constructor is
        /// internal.
        /// </summary>
        public class TableHRow : PrintOut_Data.Table1Row
        {
            internal TableHRow(DataRowBuilder builder) : base(builder)
            {
            }

            /// <summary>
            /// Each accessor casts the cell to string, so a cell holding DBNull makes the getter
            /// throw: set a column before reading it. No accessors are declared here for
            /// sectorTime1 to sectorTime3 or the columns before them.
            /// </summary>
            public string sectorTime4
            {
                get { return (string)this["sectorTime4"]; }
                set { this["sectorTime4"] = value; }
            }
            public string sectorTime5
            {
                get { return (string)this["sectorTime5"]; }
                set { this["sectorTime5"] = value; }
            }
            public string sectorTime6
            {
                get { return (string)this["sectorTime6"]; }
                set { this["sectorTime6"] = value; }
            }
            public string sectorTime7
            {
                get { return (string)this["sectorTime7"]; }
                set { this["sectorTime7"] = value; }
            }
            public string sectorTime8
            {
                get { return (string)this["sectorTime8"]; }
                set { this["sectorTime8"] = value; }
            }
            public string sectorTime9
            {
                get { return (string)this["sectorTime9"]; }
                set { this["sectorTime9"] = value; }
            }
            public string sectorTime10
            {
                get { return (string)this["sectorTime10"]; }
                set { this["sectorTime10"] = value; }
            }
            /// <summary>
            /// The mark columns are strings like the times, so the text written by whatever fills
            /// the table is read back as it was stored.
            /// </summary>
            public string isBestLap
            {
                get { return (string)this["isBestLap"]; }
                set { this["isBestLap"] = value; }
            }
            public string isBestSpeed
            {
                get { return (string)this["isBestSpeed"]; }
                set { this["isBestSpeed"] = value; }
            }
            public string isBestSector1
            {
                get { return (string)this["isBestSector1"]; }
                set { this["isBestSector1"] = value; }
            }
            public string isBestSector2
            {
                get { return (string)this["isBestSector2"]; }
                set { this["isBestSector2"] = value; }
            }
            public string isBestSector3
            {
                get { return (string)this["isBestSector3"]; }
                set { this["isBestSector3"] = value; }
            }
            public string isBestSector4
            {
                get { return (string)this["isBestSector4"]; }
                set { this["isBestSector4"] = value; }
            }
            public string isBestSector5
            {
                get { return (string)this["isBestSector5"]; }
                set { this["isBestSector5"] = value; }
            }
            public string isBestSector6
            {
                get { return (string)this["isBestSector6"]; }
                set { this["isBestSector6"] = value; }
            }
            public string isBestSector7
            {
                get { return (string)this["isBestSector7"]; }
                set { this["isBestSector7"] = value; }
            }
            public string isBestSector8
            {
                get { return (string)this["isBestSector8"]; }
                set { this["isBestSector8"] = value; }
            }
            public string isBestSector9
            {
                get { return (string)this["isBestSector9"]; }
                set { this["isBestSector9"] = value; }
            }
            public string isBestSector10
            {
                get { return (string)this["isBestSector10"]; }
                set { this["isBestSector10"] = value; }
            }
        }
    }
}
