/*
 * Shows one of several reports in a WinForms report viewer hosted on a WPF page. The constructor
 * hands the date range, report type number, badge id, event id and event name to Init. Init
 * fetches rows from ReportsClass for the chosen type and flattens them into a DataTable with
 * ToDataTable. It then binds that table as a named data source, picks the matching embedded .rdlc
 * definition, sets the report parameters and refreshes the viewer. Each data source name and
 * parameter name must match what the chosen .rdlc file declares.
 */
using RenriNor;
using RenriNor.EventAttendanceDB;
using Microsoft.Reporting.WinForms;
using Microsoft.VisualBasic.FileIO;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace EventAttendance.Pages
{
    /// <summary>
    /// Interaction logic for ReportViewer.xaml
    /// </summary>
    public partial class ReportViewer : Page
    {
        /// <summary>
        /// BadgeId, EventId and EventName are read only by report type 7; the other types use just
        /// the date range.
        /// </summary>
        public ReportViewer(DateTime dtFromDate, DateTime dtToDate, int reportType, int BadgeId, int EventId = 0, string EventName = "")
        {
            InitializeComponent();

            // Init has to run after InitializeComponent, because that call creates
            // rvEventAttendancePro.
            this.Init(dtFromDate, dtToDate, reportType, BadgeId, EventId, EventName);
        }

        private void button_Click(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Two if-chains on reportType must stay in step: the first picks data and parameters, the
        /// second picks the .rdlc file. Any value outside 1 to 7, such as 0 or 8, falls into the
        /// final else of both chains and shows the attendance report with only from and to dates.
        /// </summary>
        private void Init(DateTime dtFromDate, DateTime dtToDate, int reportType, int BadgeId = 0, int EventId = 0, string EventName = "")
        {
            // Reset returns the viewer to its default state before a data source, definition and
            // parameters are set.
            this.rvEventAttendancePro.Reset();

            // Left unassigned here; every branch below, the final else included, assigns it, so it
            // is definitely assigned when SetParameters runs.
            ReportParameter[] reportParameters;

            // Types 1, 2, 5 and 6 also pass today's date as RP_PrintDate, while types 3, 4 and the
            // default pass only the date range.
            if (reportType == 1)
            {
                DataTable reportTable = ToDataTable(ReportsClass.listAllEventSchedulesWithEvents(dtFromDate, dtToDate).ToList());
                ReportDataSource reportDataSource = new ReportDataSource("dsReport", reportTable);
                reportParameters = new ReportParameter[] {
                    new ReportParameter("RP_FromDate", dtFromDate.ToShortDateString()),
                    new ReportParameter("RP_ToDate", dtToDate.ToShortDateString()),
                    new ReportParameter("RP_PrintDate", System.DateTime.Now.ToShortDateString())
                };
                this.rvEventAttendancePro.LocalReport.DataSources.Add(reportDataSource);
            }
            else if (reportType == 2)
            {
                DataTable reportTable = ToDataTable(ReportsClass.listEventsWithAttendees(dtFromDate, dtToDate).ToList());
                ReportDataSource reportDataSource = new ReportDataSource("dsReport", reportTable);
                reportParameters = new ReportParameter[] {
                    new ReportParameter("RP_FromDate", dtFromDate.ToShortDateString()),
                    new ReportParameter("RP_ToDate", dtToDate.ToShortDateString()),
                    new ReportParameter("RP_PrintDate", System.DateTime.Now.ToShortDateString())
                };
                this.rvEventAttendancePro.LocalReport.DataSources.Add(reportDataSource);
            }
            else if (reportType == 3)
            {
                DataTable reportTable = ToDataTable(ReportsClass.listAttendanceByTimePeriod(dtFromDate, dtToDate).ToList());
                ReportDataSource reportDataSource = new ReportDataSource("dsReport", reportTable);
                reportParameters = new ReportParameter[] {
                    new ReportParameter("RP_FromDate", dtFromDate.ToShortDateString()),
                    new ReportParameter("RP_ToDate", dtToDate.ToShortDateString())
                };
                this.rvEventAttendancePro.LocalReport.DataSources.Add(reportDataSource);
            }
            else if (reportType == 4)
            {
                DataTable reportTable = ToDataTable(ReportsClass.listAttendeesAndEvents(dtFromDate, dtToDate).ToList());
                ReportDataSource reportDataSource = new ReportDataSource("dsReport", reportTable);
                reportParameters = new ReportParameter[] {
                    new ReportParameter("RP_FromDate", dtFromDate.ToShortDateString()),
                    new ReportParameter("RP_ToDate", dtToDate.ToShortDateString())
                };
                this.rvEventAttendancePro.LocalReport.DataSources.Add(reportDataSource);
            }
            else if (reportType == 5)
            {
                DataTable reportTable = ToDataTable(ReportsClass.listAttendeesWithEvents(dtFromDate, dtToDate).ToList());
                ReportDataSource reportDataSource = new ReportDataSource("dsReport", reportTable);
                reportParameters = new ReportParameter[] {
                    new ReportParameter("RP_FromDate", dtFromDate.ToShortDateString()),
                    new ReportParameter("RP_ToDate", dtToDate.ToShortDateString()),
                    new ReportParameter("RP_PrintDate", System.DateTime.Now.ToShortDateString())
                };
                this.rvEventAttendancePro.LocalReport.DataSources.Add(reportDataSource);
            }
            else if (reportType == 6)
            {
                DataTable reportTable = ToDataTable(ReportsClass.listGuestAttendance(dtFromDate, dtToDate).ToList());
                // Only this type registers its data under "dsEventGuest" instead of "dsReport",
                // matching the dataset name in ReportMemberGuest.rdlc.
                ReportDataSource reportDataSource = new ReportDataSource("dsEventGuest", reportTable);
                reportParameters = new ReportParameter[] {
                    new ReportParameter("RP_FromDate", dtFromDate.ToShortDateString()),
                    new ReportParameter("RP_ToDate", dtToDate.ToShortDateString()),
                    new ReportParameter("RP_PrintDate", System.DateTime.Now.ToShortDateString())
                };
                this.rvEventAttendancePro.LocalReport.DataSources.Add(reportDataSource);
            }
            else if (reportType == 7)
            {
                string errorMsg = string.Empty;
                // Type 7 selects rows by event and badge rather than by dates, so dtFromDate and
                // dtToDate have no effect here.
                List<clsTotalMemeberReport> TotalMemeberReport = ReportsClass.listTotalMemberReport(EventId, BadgeId, ref errorMsg).ToList();
                DataTable reportTable = ToDataTable(TotalMemeberReport);
                ReportDataSource reportDataSource = new ReportDataSource("dsReport", reportTable);
                // The badge id is sent as text, so a BadgeId of 42 reaches the report as "42".
                reportParameters = new ReportParameter[] {
                    new ReportParameter("RP_BadgeId", BadgeId.ToString()),
                    new ReportParameter("RP_EventName", EventName)
                };
                this.rvEventAttendancePro.LocalReport.DataSources.Add(reportDataSource);
            }
            else
            {
                DataTable reportTable = ToDataTable(ReportsClass.listAttendanceReport(dtFromDate, dtToDate).ToList());
                ReportDataSource reportDataSource = new ReportDataSource("dsReport", reportTable);
                reportParameters = new ReportParameter[] {
                    new ReportParameter("RP_FromDate", dtFromDate.ToShortDateString()),
                    new ReportParameter("RP_ToDate", dtToDate.ToShortDateString())
                };
                this.rvEventAttendancePro.LocalReport.DataSources.Add(reportDataSource);
            }
            // Each name is the namespace-qualified path of an .rdlc file embedded in the assembly.
            // Changing a number here without changing the data chain above pairs a report with
            // data and parameters it does not declare.
            if (reportType == 1)
                this.rvEventAttendancePro.LocalReport.ReportEmbeddedResource = "EventAttendance.Reports.ReportListAllEvents.rdlc";
            else  if (reportType == 2)
                this.rvEventAttendancePro.LocalReport.ReportEmbeddedResource = "EventAttendance.Reports.ReportEventsWithAttendees.rdlc";
            else if (reportType == 3)                
                this.rvEventAttendancePro.LocalReport.ReportEmbeddedResource = "EventAttendance.Reports.ReportAttendanceByPeriod.rdlc";
            else if (reportType == 4)
                this.rvEventAttendancePro.LocalReport.ReportEmbeddedResource = "EventAttendance.Reports.ReportAttendeesAndEvent.rdlc";
            else if (reportType == 5)
                this.rvEventAttendancePro.LocalReport.ReportEmbeddedResource = "EventAttendance.Reports.ReportAttendeesWithEvent.rdlc";
            else if (reportType == 6)
                this.rvEventAttendancePro.LocalReport.ReportEmbeddedResource = "EventAttendance.Reports.ReportMemberGuest.rdlc";
            else if (reportType == 7)
                this.rvEventAttendancePro.LocalReport.ReportEmbeddedResource = "EventAttendance.Reports.ReportTotalMember.rdlc";
            else
                this.rvEventAttendancePro.LocalReport.ReportEmbeddedResource = "EventAttendance.Reports.AttendanceReportExcel.rdlc";

            // Lets the report definition show images loaded from outside the assembly.
            this.rvEventAttendancePro.LocalReport.EnableExternalImages = true;

            // Runs after ReportEmbeddedResource is set because parameters are checked against the
            // loaded definition; a name the report does not declare makes this call throw.
            this.rvEventAttendancePro.LocalReport.SetParameters(reportParameters);
            this.rvEventAttendancePro.LocalReport.Refresh();
            // LocalReport.Refresh alone does not redraw the control; RefreshReport makes the
            // viewer process and display the report.
            this.rvEventAttendancePro.RefreshReport();
        }
        /// <summary>
        /// Builds one column per public instance property, named after the property. Columns are
        /// added without a type, so every value is stored as a string. For example, an item with
        /// Name "A" and Count 3 becomes a row holding "A" and "3". An empty list still yields all
        /// the columns but no rows.
        /// </summary>
        public DataTable ToDataTable<T>(List<T> items)
        {
            // The table takes the element type's name, for example clsTotalMemeberReport.
            DataTable dataTable = new DataTable(typeof(T).Name);

            //Get all the properties
            System.Reflection.PropertyInfo[] Props = typeof(T).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            foreach (System.Reflection.PropertyInfo prop in Props)
            {
                //Setting column names as Property names
                dataTable.Columns.Add(prop.Name);
            }
            foreach (T item in items)
            {
                // Values are gathered in the same Props order used to create the columns, so
                // position i always lands in column i.
                var values = new object[Props.Length];
                for (int i = 0; i < Props.Length; i++)
                {
                    //inserting property values to datatable rows
                    values[i] = Props[i].GetValue(item, null);
                }
                // Rows.Add with an object array fills the columns by position, which is why the
                // order above has to match.
                dataTable.Rows.Add(values);
            }
            return dataTable;
        }
    }
}
