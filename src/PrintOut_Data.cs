/*
 * A typed DataSet with one table of lap rows. The set creates its Table1 and registers it in
 * Tables. The table builds one string column per name, and its two overrides make DataTable.NewRow
 * return Table1Row objects. Each Table1Row property reads and writes its column by name.
 */
using System;
using System.Data;

namespace GPSLoggerVideoLink3
{
    /// <summary>
    /// The lap list with three sector times, as PrintOut_DataSet fills it.
    /// </summary>
    public class PrintOut_Data : DataSet
    {
        /// <summary>
        /// Created by the field initializer before the constructor body runs, so the constructor
        /// only has to add it to Tables.
        /// </summary>
        public Table1DataTable Table1 = new Table1DataTable();

        public PrintOut_Data()
        {
            DataSetName = "PrintOut_Data";
            Tables.Add(Table1);
        }

        /// <summary>
        /// The table of lap rows; every column is a string.
        /// </summary>
        public class Table1DataTable : DataTable
        {
            /// <summary>
            /// The order of these names is the column order of the table. The row properties look
            /// columns up by the same strings, so renaming one entry without its property makes
            /// that property throw on access.
            /// </summary>
            public static readonly string[] columnNames = { "name", "no", "date", "datetime", "time", "speed", "distance", "sectorTime1", "sectorTime2", "sectorTime3" };

            public Table1DataTable() : this("Table1", columnNames)
            {
            }

            /// <summary>
            /// A table of string columns with these names, for the wider lap list.
            /// </summary>
            protected Table1DataTable(string tableName, string[] names) : base(tableName)
            {
                foreach (string name in names)
                {
                    // Every column accepts DBNull by default, so a column a caller never sets
                    // holds DBNull rather than an empty string.
                    Columns.Add(name, typeof(string));
                }
            }

            protected override Type GetRowType()
            {
                return typeof(Table1Row);
            }

            /// <summary>
            /// With this override, NewRow hands back a Table1Row, so its result can be cast to
            /// Table1Row. GetRowType above reports the same type for the table's row arrays.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new Table1Row(builder);
            }
        }

        public class Table1Row : DataRow
        {
            /// <summary>
            /// Internal, so rows come only from the table through NewRowFromBuilder.
            /// </summary>
            internal Table1Row(DataRowBuilder builder) : base(builder)
            {
            }

            public string name
            {
                // A direct cast: reading a column still holding DBNull throws
                // InvalidCastException.
                get { return (string)this["name"]; }
                set { this["name"] = value; }
            }
            public string no
            {
                get { return (string)this["no"]; }
                set { this["no"] = value; }
            }
            public string date
            {
                get { return (string)this["date"]; }
                set { this["date"] = value; }
            }
            public string datetime
            {
                get { return (string)this["datetime"]; }
                set { this["datetime"] = value; }
            }
            public string time
            {
                get { return (string)this["time"]; }
                set { this["time"] = value; }
            }
            public string speed
            {
                get { return (string)this["speed"]; }
                set { this["speed"] = value; }
            }
            public string distance
            {
                get { return (string)this["distance"]; }
                set { this["distance"] = value; }
            }
            public string sectorTime1
            {
                get { return (string)this["sectorTime1"]; }
                set { this["sectorTime1"] = value; }
            }
            public string sectorTime2
            {
                get { return (string)this["sectorTime2"]; }
                set { this["sectorTime2"] = value; }
            }
            public string sectorTime3
            {
                get { return (string)this["sectorTime3"]; }
                set { this["sectorTime3"] = value; }
            }
        }
    }
}
