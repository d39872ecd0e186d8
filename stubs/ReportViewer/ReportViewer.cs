// Stand-in for Microsoft.Reporting.WinForms.ReportViewer: the report viewer library is not
// served by any package registry here. It holds only the members GPSPrintOut calls. It checks
// the report definition and its names as the real viewer would, then shows the parameters and
// rows it was given in a plain window instead of rendering and printing a report.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    /// <summary>
    /// Where the report is processed; only local processing is used.
    /// </summary>
    public enum ProcessingMode
    {
        Local
    }

    /// <summary>
    /// A named report parameter with its values.
    /// </summary>
    public class ReportParameter
    {
        public string Name;
        public List<string> Values = new List<string>();

        public ReportParameter(string name, string value)
        {
            Name = name;
            Values.Add(value);
        }
    }

    /// <summary>
    /// A named data source; Value is a DataTable.
    /// </summary>
    public class ReportDataSource
    {
        public string Name;
        public object Value;
    }

    public class RenderingCompleteEventArgs : EventArgs
    {
    }

    public delegate void RenderingCompleteEventHandler(object sender, RenderingCompleteEventArgs e);

    /// <summary>
    /// The local report: its definition file, parameters and data sources.
    /// </summary>
    public class LocalReport
    {
        public string ReportPath;
        public Collection<ReportDataSource> DataSources = new Collection<ReportDataSource>();
        public List<ReportParameter> Parameters = new List<ReportParameter>();

        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            Parameters.AddRange(parameters);
        }

        public void ReleaseSandboxAppDomain()
        {
        }

        /// <summary>
        /// Reads the definition at ReportPath and checks every parameter and data source name
        /// against the ones it declares.
        /// </summary>
        public void validate()
        {
            string path = ReportPath.Replace('\\', Path.DirectorySeparatorChar);
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The report definition was not found.", ReportPath);
            }
            XDocument doc = XDocument.Load(path);
            HashSet<string> parameterNames = new HashSet<string>();
            HashSet<string> dataSetNames = new HashSet<string>();
            foreach (XElement element in doc.Descendants())
            {
                if (element.Name.LocalName == "ReportParameter")
                {
                    parameterNames.Add((string)element.Attribute("Name"));
                }
                else if (element.Name.LocalName == "DataSet")
                {
                    dataSetNames.Add((string)element.Attribute("Name"));
                }
            }
            foreach (ReportParameter parameter in Parameters)
            {
                if (!parameterNames.Contains(parameter.Name))
                {
                    throw new InvalidOperationException("The report parameter '" + parameter.Name + "' is not declared in " + ReportPath);
                }
            }
            foreach (ReportDataSource source in DataSources)
            {
                if (!dataSetNames.Contains(source.Name))
                {
                    throw new InvalidOperationException("The data source '" + source.Name + "' is not declared in " + ReportPath);
                }
            }
        }
    }

    /// <summary>
    /// The viewer control. RefreshReport validates the report and raises RenderingComplete;
    /// PrintDialog shows the parameters and rows in a plain window.
    /// </summary>
    public class ReportViewer : UserControl
    {
        public ProcessingMode ProcessingMode;
        public LocalReport LocalReport = new LocalReport();
        /// <summary>
        /// The window that the last PrintDialog call opened.
        /// </summary>
        public Form printWindow;

        public event RenderingCompleteEventHandler RenderingComplete;

        public void Reset()
        {
            LocalReport = new LocalReport();
        }

        public void Clear()
        {
        }

        public void RefreshReport()
        {
            LocalReport.validate();
            if (RenderingComplete != null)
            {
                RenderingComplete(this, new RenderingCompleteEventArgs());
            }
        }

        public DialogResult PrintDialog()
        {
            printWindow = new Form();
            printWindow.Text = Path.GetFileName(LocalReport.ReportPath.Replace('\\', Path.DirectorySeparatorChar));
            printWindow.Width = 900;
            printWindow.Height = 500;
            ListBox parameters = new ListBox();
            parameters.Dock = DockStyle.Top;
            parameters.Height = 150;
            foreach (ReportParameter parameter in LocalReport.Parameters)
            {
                parameters.Items.Add(parameter.Name + " = " + string.Join(", ", parameter.Values));
            }
            DataGridView rows = new DataGridView();
            rows.Dock = DockStyle.Fill;
            rows.ReadOnly = true;
            rows.AllowUserToAddRows = false;
            if (LocalReport.DataSources.Count > 0)
            {
                rows.DataSource = LocalReport.DataSources[0].Value;
            }
            printWindow.Controls.Add(rows);
            printWindow.Controls.Add(parameters);
            printWindow.Show();
            return DialogResult.OK;
        }
    }
}
