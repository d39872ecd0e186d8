/*
 * Prints lap-time lists through a WinForms ReportViewer in local processing mode, and the caller
 * must set rptViewer before printing. Print_LapData and Print_LapData_H each reset the viewer,
 * load an RDLC layout from the executable's folder, fill the heading parameters with localized
 * resource strings, turn the lap rows into a typed dataset through PrtDtSet, bind its first table
 * and start rendering. The printing itself happens later in PrintTimes, which RenderingComplete
 * calls once the report has rendered; it shows the print dialog and then clears the viewer so it
 * can be used again. One ReportDataSource object is shared by both methods and renamed on each
 * call.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Microsoft.Reporting;
using Microsoft.Reporting.WinForms;
using System.Collections.Generic;
using GPSLoggerVideoLink3.Controls;

namespace GPSLoggerVideoLink3
{
    class GPSPrintOut
    {
        /// <summary>
        /// Builds the dataset for both print methods; Print_LapData also uses this ten-sector
        /// builder with its four-sector layout.
        /// </summary>
        PrintOut_H_DataSet PrtDtSet = new PrintOut_H_DataSet();
        private Microsoft.Reporting.WinForms.ReportDataSource rptDataSource = new Microsoft.Reporting.WinForms.ReportDataSource();

        /// <summary>
        /// Set by the owner before either print method is called; every method here uses it without
        /// a null check.
        /// </summary>
        public Microsoft.Reporting.WinForms.ReportViewer rptViewer;

        /// <summary>
        /// ラップタイム情報の印刷を実行する
        /// </summary>
        /// <param name="alDataList"></param>
        public void Print_LapData(ArrayList alDataList)
        {
            // Reset gives the viewer a new local report, so the parameters and data source of the
            // previous print are not carried over before the ones below are added.
            rptViewer.Reset();  // 使い回す対策

            rptViewer.ProcessingMode = ProcessingMode.Local;

            string exeDir = Path.GetDirectoryName(Application.ExecutablePath);
            // The layout is read from a file next to the executable, not from embedded resources.
            rptViewer.LocalReport.ReportPath = exeDir + "\\PrintOut.rdlc";

            // Get returns null for an empty list, and the Tables access below then throws a
            // NullReferenceException, so at least one lap row is required.
            PrintOut_H_Data PrtDt = PrtDtSet.Get(alDataList);

            // Each name must match a parameter declared in PrintOut.rdlc; headings 8 to 11 carry
            // the four sector titles this layout shows.
            List<ReportParameter> reportParameterList = new List<ReportParameter>();
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle1", Properties.Resources.GPS_Report_DataName));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle2", Properties.Resources.GPS_Report_Lap));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle3", Properties.Resources.GPS_Report_Date));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle4", Properties.Resources.GPS_Report_Time2));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle5", Properties.Resources.GPS_Report_Time));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle6", Properties.Resources.GPS_Report_MaxSpeed));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle7", Properties.Resources.GPS_Report_TRIP));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle8", Properties.Resources.GPS_Report_Sector1));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle9", Properties.Resources.GPS_Report_Sector2));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle10", Properties.Resources.GPS_Report_Sector3));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle11", Properties.Resources.GPS_Report_Sector4));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitleTop", Properties.Resources.GPS_Report_LapList));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitleDate", Properties.Resources.GPS_Report_PrintDate));

            rptViewer.LocalReport.SetParameters(reportParameterList);
            // The name must equal the dataset name the layout refers to; it is DataSetLapTime here
            // and DataSet1 in the other layout.
            rptDataSource.Name = "DataSetLapTime";
            rptDataSource.Value = PrtDt.Tables[0];
            // Added after Reset, so this is the only data source of the new local report.
            rptViewer.LocalReport.DataSources.Add(rptDataSource);


            // The viewer is reused, so the handler of an earlier print is taken off first and
            // PrintTimes runs once per render.
            rptViewer.RenderingComplete -= new RenderingCompleteEventHandler(PrintTimes);
            rptViewer.RenderingComplete += new RenderingCompleteEventHandler(PrintTimes);
            // RefreshReport starts processing and returns; the print dialog appears only once
            // RenderingComplete calls PrintTimes.
            rptViewer.RefreshReport();
        }

        /// <summary>
        /// ラップタイム情報の印刷を実行する
        /// </summary>
        /// <param name="alDataList"></param>
        public void Print_LapData_H(ArrayList alDataList)
        {
            rptViewer.Reset();  // 使い回す対策

            rptViewer.ProcessingMode = ProcessingMode.Local;

            string exeDir = Path.GetDirectoryName(Application.ExecutablePath);
            // Same steps as Print_LapData, with a layout that has ten sector columns.
            rptViewer.LocalReport.ReportPath = exeDir + "\\PrintOut_H.rdlc";

            PrintOut_H_Data PrtDt = PrtDtSet.Get(alDataList);

            List<ReportParameter> reportParameterList = new List<ReportParameter>();
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle1", Properties.Resources.GPS_Report_DataName));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle2", Properties.Resources.GPS_Report_Lap));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle3", Properties.Resources.GPS_Report_Date));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle4", Properties.Resources.GPS_Report_Time2));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle5", Properties.Resources.GPS_Report_Time));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle6", Properties.Resources.GPS_Report_MaxSpeed));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle7", Properties.Resources.GPS_Report_TRIP));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle8", Properties.Resources.GPS_Report_Sector1));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle9", Properties.Resources.GPS_Report_Sector2));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle10", Properties.Resources.GPS_Report_Sector3));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle11", Properties.Resources.GPS_Report_Sector4));
            // Headings 12 to 17 extend the sector titles to ten, matching the sectorTime1 to
            // sectorTime10 columns filled by PrtDtSet.
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle12", Properties.Resources.GPS_Report_Sector5));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle13", Properties.Resources.GPS_Report_Sector6));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle14", Properties.Resources.GPS_Report_Sector7));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle15", Properties.Resources.GPS_Report_Sector8));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle16", Properties.Resources.GPS_Report_Sector9));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitle17", Properties.Resources.GPS_Report_Sector10));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitleTop", Properties.Resources.GPS_Report_LapList));
            reportParameterList.Add(new ReportParameter("ReportParameter_HeaderTitleDate", Properties.Resources.GPS_Report_PrintDate));

            rptViewer.LocalReport.SetParameters(reportParameterList);
            rptDataSource.Name = "DataSet1";
            rptDataSource.Value = PrtDt.Tables[0];
            rptViewer.LocalReport.DataSources.Add(rptDataSource);


            // Removed before adding for the same reason as in Print_LapData, so one render opens
            // one print dialog.
            rptViewer.RenderingComplete -= new RenderingCompleteEventHandler(PrintTimes);
            rptViewer.RenderingComplete += new RenderingCompleteEventHandler(PrintTimes);
            rptViewer.RefreshReport();
        }

        /// <summary>
        /// Handler of RenderingComplete for both print methods; it runs after the report has
        /// rendered.
        /// </summary>
        public void PrintTimes(Object sender, RenderingCompleteEventArgs e)
        {
            try
            {
                rptViewer.PrintDialog();
                // PrintDialog returns once the user closes the dialog, so the viewer is cleared
                // only after the print choice is made.
                rptViewer.Clear();  // 使い回す対策
                rptViewer.LocalReport.ReleaseSandboxAppDomain();    // 10.0からの使い回す対策の
            }
            catch (Exception ex)
            {
                // Any failure, in the dialog or while clearing, is only written to the console; it
                // is not rethrown or shown to the user, and the steps after the failing one are
                // skipped.
                Console.Out.Write(ex.Message);
            }
        }
    }
}
