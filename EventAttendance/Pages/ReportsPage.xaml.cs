/*
 * Lets the user pick one of eight report kinds, enter the inputs that kind needs, and shows the
 * result in a ReportViewer (rvEventAttendancePro) inside a WinForms host. The constructor fills
 * the report-type combo from dictReportType. Changing the selection switches between the date
 * pickers and the event/badge inputs. The search button turns the picked dates into an inclusive
 * range and calls the Init overload. That overload fetches a list from ReportsClass, flattens it
 * with ToDataTable, binds it under a data source name, loads the matching embedded RDLC, sets its
 * parameters and refreshes. The integer keys in dictReportType are the codes that both Init
 * overloads and cmbReportType_SelectionChanged branch on.
 */
using EAPUtils;
using EventAttendance.Pages;
using RenriNor.EventAttendanceDB;
using RenriNor.Model;
using Microsoft.Reporting.WinForms;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace EventAttendance.Pages
{
    /// <summary>
    /// Interaction logic for ReportsPage.xaml
    /// </summary>
    public partial class ReportsPage : Page, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing field for VM; assign through the property so bindings get notified.
        /// </summary>
        private PageViewModel _ViewModel;
        /// <summary>
        /// Maps report codes 1 to 8 to display names. The (int) casts of
        /// cmbReportType.SelectedValue elsewhere only succeed if the combo yields these int keys as
        /// its selected value.
        /// </summary>
        Dictionary<int, string> dictReportType;
        public PageViewModel VM
        {
            get { return _ViewModel; }
            set
            {
                _ViewModel = value;
                OnPropertyChanged("VM");
            }
        }

        /// <summary>
        /// The order matters here: InitializeComponent must run first because Title, cmbReportType
        /// and the other controls are used right after it.
        /// </summary>
        public ReportsPage()
        {
            InitializeComponent();
            VM = new PageViewModel(this);
            VM.Title = this.Title;
            Init();

            // No report type is selected yet, so the page starts in the same state as the
            // non-type-7 branch of cmbReportType_SelectionChanged: dates shown and the event/badge
            // inputs hidden and emptied.
            this.dtpFromDate.Visibility = System.Windows.Visibility.Visible;
            this.dtpToDate.Visibility = System.Windows.Visibility.Visible;
            this.cmbEvents.Visibility = System.Windows.Visibility.Collapsed;
            this.txtBadgeId.Visibility = System.Windows.Visibility.Collapsed;
            this.totalmember.Visibility = System.Windows.Visibility.Collapsed;
            this.txtBadgeId.Text = "";
            this.cmbEvents.ItemsSource = null;
        }

        #region Property Change Notifier

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null check skips raising the event when nothing has subscribed.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        /// <summary>
        /// Builds a new dictionary on each call and sets it as the combo's source. Code 8 has no
        /// branch of its own in the Init overload and is handled by its final else.
        /// </summary>
        public void Init()
        {
            dictReportType = new Dictionary<int, string>();
            dictReportType.Add(1, "All Events");
            dictReportType.Add(2, "Events With Attendees");
            dictReportType.Add(3, "Attendance By Period");
            dictReportType.Add(4, "Attendees And Events");
            dictReportType.Add(5, "Attendees With Events");
            dictReportType.Add(6, "Member and Guest Report");
            dictReportType.Add(7, "Total Member Report");
            dictReportType.Add(8, "Attendance Report");
            cmbReportType.ItemsSource = dictReportType;
        }

        /// <summary>
        /// Requires a report type. It then widens the chosen to-date to the last second of that day
        /// before building the report.
        /// </summary>
        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            var selectedReportType = cmbReportType.SelectedValue;
            if (selectedReportType == null)
            {
                MessageBox.Show("Please select Report Type");
                return;
            }

            // With no date picked, GetValueOrDefault gives DateTime.MinValue. For type 7 the
            // pickers are hidden and the dates are ignored.
            DateTime dtFromDate = this.dtpFromDate.SelectedDate.GetValueOrDefault();

            DateTime dtToDate = this.dtpToDate.SelectedDate.GetValueOrDefault();
            // Makes the upper bound cover the whole day. For example, picking 5 March gives 5
            // March 00:00, plus one day is 6 March 00:00, and minus one second is 5 March
            // 23:59:59. RP_ToDate still prints as 5 March because it uses the short date.
            dtToDate = dtToDate.AddDays(1);
            DateTime dtNewToDate = dtToDate.AddSeconds(-1);
            Init(dtFromDate, dtNewToDate, (int)selectedReportType);
        }

        private void dtpToDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        private void dtpFromDate_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Each branch must assign dt, datasource and parameters, because all three are used after
        /// the if chain.
        /// </summary>
        private void Init(DateTime dtFromDate, DateTime dtToDate, int reportType)
        {
            winhost.Visibility = System.Windows.Visibility.Visible;
            // Reset clears the previous report, so the DataSources.Add below does not pile up
            // sources from earlier searches.
            rvEventAttendancePro.Reset();
            DataTable dt;
            ReportDataSource datasource;
            ReportParameter[] parameters;
            if (reportType == 1)
            {
                dt = ToDataTable<clsEventSchedule>(RenriNor.EventAttendanceDB.ReportsClass.listAllEventSchedulesWithEvents(dtFromDate, dtToDate).ToList());
                datasource = new ReportDataSource("dsReport", dt);
                parameters = new ReportParameter[]{
                    new ReportParameter("RP_FromDate",dtFromDate.ToShortDateString()),
                    new ReportParameter("RP_ToDate",dtToDate.ToShortDateString()),
                    new ReportParameter("RP_PrintDate",DateTime.Now.ToShortDateString())
                };
            }
            else if (reportType == 2)
            {
                // IsChecked is a nullable bool, so comparing with true treats an indeterminate
                // checkbox as unchecked.
                if (chkAbsentAttendees.IsChecked == true)
                    dt = ToDataTable<clsEventAttendees>(RenriNor.EventAttendanceDB.ReportsClass.listEventsWithAbsentAttendees(dtFromDate, dtToDate).ToList());
                else
                    dt = ToDataTable<clsEventAttendees>(RenriNor.EventAttendanceDB.ReportsClass.listEventsWithAttendees(dtFromDate, dtToDate).ToList());
                datasource = new ReportDataSource("dsReport", dt);
                parameters = new ReportParameter[]{
                    new ReportParameter("RP_FromDate",dtFromDate.ToShortDateString()),
                    new ReportParameter("RP_ToDate",dtToDate.ToShortDateString()),
                    new ReportParameter("RP_PrintDate",DateTime.Now.ToShortDateString())
                };
            }
            else if (reportType == 3)
            {
                // Types 3, 4 and 8 pass only the two date parameters, with no print date.
                dt = ToDataTable<clsEventAttendees>(RenriNor.EventAttendanceDB.ReportsClass.listAttendanceByTimePeriod(dtFromDate, dtToDate).ToList());
                datasource = new ReportDataSource("dsReport", dt);
                parameters = new ReportParameter[]
                {
                    new ReportParameter("RP_FromDate",dtFromDate.ToShortDateString()),
                    new ReportParameter("RP_ToDate",dtToDate.ToShortDateString())
                };
            }
            else if (reportType == 4)
            {
                dt = ToDataTable<clsEventAttendees>(RenriNor.EventAttendanceDB.ReportsClass.listAttendeesAndEvents(dtFromDate, dtToDate).ToList());
                datasource = new ReportDataSource("dsReport", dt);
                parameters = new ReportParameter[]{
                    new ReportParameter("RP_FromDate",dtFromDate.ToShortDateString()),
                    new ReportParameter("RP_ToDate",dtToDate.ToShortDateString())
                };
            }
            else if (reportType == 5)
            {
                dt = ToDataTable<clsEventAttendees>(RenriNor.EventAttendanceDB.ReportsClass.listAttendeesWithEvents(dtFromDate, dtToDate).ToList());
                datasource = new ReportDataSource("dsReport", dt);

                parameters = new ReportParameter[]
                {
                    new ReportParameter("RP_FromDate",dtFromDate.ToShortDateString()),
                    new ReportParameter("RP_ToDate",dtToDate.ToShortDateString()),
                    new ReportParameter("RP_PrintDate",DateTime.Now.ToShortDateString())
                };
            }
            else if (reportType == 6)
            {
                // This data source name differs from the others. It must match the dataset name
                // defined in ReportMemberGuest.rdlc for the viewer to bind the rows.
                dt = ToDataTable<clsGuestUsers>(RenriNor.EventAttendanceDB.ReportsClass.listGuestAttendance(dtFromDate, dtToDate).ToList());
                datasource = new ReportDataSource("dsEventGuest", dt);
                parameters = new ReportParameter[]
                {
                    new ReportParameter("RP_FromDate",dtFromDate.ToShortDateString()),
                    new ReportParameter("RP_ToDate",dtToDate.ToShortDateString()),
                    new ReportParameter("RP_PrintDate",DateTime.Now.ToShortDateString())
                };
            }
            else if (reportType == 7)
            {
                // Type 7 ignores the dates and uses the badge text and the chosen event instead.
                // Both TryParse calls only check that the inputs are numeric, and both write into
                // the same id. The values actually sent to ReportsClass are read again further
                // down.
                int id;
                bool go = false;
                if (int.TryParse(txtBadgeId.Text, out id))
                {
                    if (cmbEvents.SelectedValue != null && int.TryParse(cmbEvents.SelectedValue.ToString(), out id))
                    {
                        go = true;
                    }
                    else
                    {
                        // A numeric badge with no event selected shows this warning and leaves go
                        // false.
                        new CustomMessageBox(CustomMessageBox.MessageType.Warning, "Plesae select Event").ShowModalWithPage();
                    }
                }
                else
                {
                    new CustomMessageBox(CustomMessageBox.MessageType.Warning, "Only Numbers are allowed in Unique ID").ShowModalWithPage();
                }

                // Starts empty, so det.Any() below is false whenever the query is skipped.
                List<clsTotalMemeberReport> det = new List<clsTotalMemeberReport>();
                if (go)
                {
                    // listTotalMemberReport reports failure through errormsg. Any non-empty text
                    // cancels the report and shows the same warning as a non-numeric ID.
                    string errormsg = string.Empty;
                    // SelectedValue holds the event's ID through SelectedValuePath. Unboxing it
                    // with (int) requires ID to be an int.
                    det = ReportsClass.listTotalMemberReport((int)cmbEvents.SelectedValue, Convert.ToInt32(txtBadgeId.Text), ref errormsg).ToList();
                    if (!string.IsNullOrEmpty(errormsg))
                    {
                        go = false;
                        new CustomMessageBox(CustomMessageBox.MessageType.Warning, "Only Numbers are allowed in Unique ID").ShowModalWithPage();
                    }
                }

                // The request succeeded. An empty result still renders, as a single row of zero
                // totals.
                if (go)
                {
                    if (det.Any())
                    {
                        dt = ToDataTable<clsTotalMemeberReport>(det);
                        datasource = new ReportDataSource("dsReport", dt);
                        parameters = new ReportParameter[]
                        {
                            new ReportParameter("RP_BadgeId",txtBadgeId.Text),
                            new ReportParameter("RP_EventName",cmbEvents.Text)
                        };
                    }
                    else
                    {
                        // One row with all three totals at 0 gives the report something to display
                        // in place of an empty dataset.
                        dt = ToDataTable<clsTotalMemeberReport>(new List<clsTotalMemeberReport>
                        {
                            new clsTotalMemeberReport
                            {
                                TotalMember=0,
                                TotalMemberAfter=0,
                                TotalMemberBefore=0
                            }
                        });
                        datasource = new ReportDataSource("dsReport", dt);
                        parameters = new ReportParameter[]
                        {
                            new ReportParameter("RP_BadgeId",txtBadgeId.Text),
                            new ReportParameter("RP_EventName",cmbEvents.Text)
                        };
                    }
                }
                else
                {
                    // Validation or the query failed. The viewer still loads
                    // ReportTotalMember.rdlc with one zero row, so a blank report appears behind
                    // the warning.
                    dt = ToDataTable<clsTotalMemeberReport>(new List<clsTotalMemeberReport>
                    {
                        new clsTotalMemeberReport
                        {
                            TotalMember=0,
                            TotalMemberAfter=0,
                            TotalMemberBefore=0
                        }
                    });
                    datasource = new ReportDataSource("dsReport", dt);
                    parameters = new ReportParameter[]
                    {
                        new ReportParameter("RP_BadgeId",txtBadgeId.Text),
                        new ReportParameter("RP_EventName",cmbEvents.Text)
                    };
                }
            }
            else
            {
                // Catches code 8 and any other code not matched above.
                dt = ToDataTable<clsAttendanceReport>(RenriNor.EventAttendanceDB.ReportsClass.listAttendanceReport(dtFromDate, dtToDate).ToList());
                datasource = new ReportDataSource("dsReport", dt);
                parameters = new ReportParameter[]
                {
                    new ReportParameter("RP_FromDate",dtFromDate.ToShortDateString()),
                    new ReportParameter("RP_ToDate",dtToDate.ToShortDateString())
                };
            }

            // The RDLC is chosen by the same codes as the data branches above, so adding a report
            // type means extending both if chains. The resource strings follow the
            // manifest-resource naming of default namespace, then folder, then file name.
            this.rvEventAttendancePro.LocalReport.DataSources.Add(datasource);
            if (reportType == 1)
            {
                this.rvEventAttendancePro.LocalReport.ReportEmbeddedResource = "EventAttendance.Reports.ReportListAllEvents.rdlc";
            }
            else if (reportType == 2)
            {
                this.rvEventAttendancePro.LocalReport.ReportEmbeddedResource = "EventAttendance.Reports.ReportEventsWithAttendees.rdlc";
            }
            else if (reportType == 3)
            {
                this.rvEventAttendancePro.LocalReport.ReportEmbeddedResource = "EventAttendance.Reports.ReportAttendanceByPeriod.rdlc";
            }
            else if (reportType == 4)
            {
                this.rvEventAttendancePro.LocalReport.ReportEmbeddedResource = "EventAttendance.Reports.ReportAttendeesAndEvent.rdlc";
            }
            else if (reportType == 5)
            {
                this.rvEventAttendancePro.LocalReport.ReportEmbeddedResource = "EventAttendance.Reports.ReportAttendeesWithEvent.rdlc";
            }
            else if (reportType == 6)
            {
                this.rvEventAttendancePro.LocalReport.ReportEmbeddedResource = "EventAttendance.Reports.ReportMemberGuest.rdlc";
            }
            else if (reportType == 7)
            {
                this.rvEventAttendancePro.LocalReport.ReportEmbeddedResource = "EventAttendance.Reports.ReportTotalMember.rdlc";
            }
            else
            {
                this.rvEventAttendancePro.LocalReport.ReportEmbeddedResource = "EventAttendance.Reports.AttendanceReportExcel.rdlc";
            }
            // Lets the report definitions load images from outside the report.
            this.rvEventAttendancePro.LocalReport.EnableExternalImages = true;
            // Parameters are set after ReportEmbeddedResource because they are checked against the
            // loaded report definition. Each parameter name must exist in that report.
            rvEventAttendancePro.LocalReport.SetParameters(parameters);
            rvEventAttendancePro.RefreshReport();
        }
        /// <summary>
        /// Flattens a list of T into a table named after T, with one column per public instance
        /// property. Columns are added by name only, so they get the default string type. For
        /// example, a type with an int Id and a string Name gives two string columns, Id and Name,
        /// and the Id values are stored as text. The same Props array supplies both the columns and
        /// each row's values, so their order always lines up. An empty list gives the columns with
        /// no rows.
        /// </summary>
        public DataTable ToDataTable<T>(List<T> items)
        {
            var dataTable = new DataTable(typeof(T).Name);

            PropertyInfo[] Props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);
            foreach (var prop in Props)
            {
                dataTable.Columns.Add(prop.Name);
            }
            foreach (var item in items)
            {
                var values = new object[Props.Length];
                for (var i = 0; i < Props.Length; i++)
                {
                    values[i] = Props[i].GetValue(item, null);
                }

                dataTable.Rows.Add(values);
            }
            return dataTable;
        }

        /// <summary>
        /// The (int) cast assumes SelectedValue is non-null and holds an int key from
        /// dictReportType. The absent-attendees checkbox appears only for type 2.
        /// </summary>
        private void cmbReportType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int type = (int)cmbReportType.SelectedValue;
            chkAbsentAttendees.Visibility = type == 2 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            // For type 7 the date pickers are Hidden, not Collapsed, so they keep their layout
            // space. The event list is reloaded from tblEvent each time type 7 is chosen.
            if (type == 7)
            {
                this.dtpFromDate.Visibility = Visibility.Hidden;
                this.dtpToDate.Visibility = Visibility.Hidden;
                this.cmbEvents.Visibility = Visibility.Visible;
                this.txtBadgeId.Visibility = Visibility.Visible;
                this.totalmember.Visibility = Visibility.Visible;
                this.cmbEvents.ItemsSource = RenriNor.EventAttendanceDB.tblEvent.getAllEvents();
            }
            else
            {
                this.dtpFromDate.Visibility = Visibility.Visible;
                this.dtpToDate.Visibility = Visibility.Visible;
                this.cmbEvents.Visibility = Visibility.Collapsed;
                this.txtBadgeId.Visibility = Visibility.Collapsed;
                this.totalmember.Visibility = Visibility.Collapsed;
                // Leaving type 7 clears the badge text and the event list, so old inputs do not
                // carry over when type 7 is chosen again.
                this.txtBadgeId.Text = "";
                this.cmbEvents.ItemsSource = null;
            }
        }
    }
}
