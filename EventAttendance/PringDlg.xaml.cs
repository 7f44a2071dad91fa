/*
 * Prints badges, or saves them as a PDF, for a chosen set of attendees using the clsBadge layout
 * passed in. The radio buttons in spAttendees pick the source: a department, a tag, a date range,
 * or one attendee found by search. A button click runs saveAsOrPrint, which calls validate to read
 * the chosen filter and then getEmployeeToPrint to load the attendees. It then hands the badge and
 * the list to PrintHelper. Errors at each stage show a CustomMessageBox and leave the dialog open;
 * only Cancel closes it.
 */
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using RenriNor.Enums;
using RenriNor.Model;
using System.Linq;
using RenriNor.EventAttendanceDB;
using System.Collections.Generic;
using EventAttendance.PrintHelper;
using EventAttendance.Pages;
using System;
using Microsoft.Win32;

namespace EventAttendance {
    public partial class PringDlg : Page, INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public clsBadge _badge { get; set; }
        private DlgViewModel _ViewModel;
        public DlgViewModel VM {
            get { return _ViewModel; }
            set { _ViewModel = value; OnPropertyChanged("VM"); }
        }

        public PringDlg(clsBadge badge) {
            InitializeComponent();
            VM = new DlgViewModel(this);
            _badge = badge;
            // The badge group box gets the badge as its binding source.
            gbBadge.DataContext = _badge;

            // Each list preselects its first item when it has any. Its radio button is disabled
            // when the list is empty, so that filter can't be chosen with nothing to select.
            cmbDept.ItemsSource = tblDepartment.getAll();
            if (cmbDept.Items.Count > 0)
                cmbDept.SelectedIndex = 0;
            rbDept.IsEnabled = cmbDept.Items.Count > 0;

            cmbTags.ItemsSource = tblTag.getAll();
            if (cmbTags.Items.Count > 0)
                cmbTags.SelectedIndex = 0;
            rbTag.IsEnabled = cmbTags.Items.Count > 0;
        }

        /// <summary>
        /// Print and Save share saveAsOrPrint; the flag picks the printer branch or the PDF branch.
        /// </summary>
        private void Print_Click(object sender, RoutedEventArgs e) {
            saveAsOrPrint(true);
        }


        private void Save_Click(object sender, RoutedEventArgs e) {
            saveAsOrPrint(false);
        }

        /// <summary>
        /// Closes the host with false; Print and Save never close it.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e) {
            (this.Tag as ModalWithPage).PageReturn(false);
        }

        /// <summary>
        /// Each change of text runs a new query for up to 100 active attendees matching the trimmed
        /// text, starting at page 0. Blank text hides and empties the list.
        /// </summary>
        private void tbSearch_TextChanged(object sender, TextChangedEventArgs e) {
            if (tbSearch.Text.Trim().Length > 0) {
                lbAttendees.Visibility = Visibility.Visible;
                lbAttendees.ItemsSource = tblAttendee.get(deptId: null, tags: null, isActive: true, filterValue: tbSearch.Text.Trim(), pageNum: 0, pageSize: 100);
            } else {
                lbAttendees.Visibility = Visibility.Collapsed;
                lbAttendees.ItemsSource = null;
            }
        }

        /// <summary>
        /// Reads the filter of the first checked radio button in spAttendees and leaves the other
        /// outputs null. With none checked, or a button not handled here, every output stays null
        /// and true is returned. Returns false only when search is chosen without a selected
        /// attendee. The date range can pass null dates when a picker is empty.
        /// </summary>
        private bool validate(out clsAttendee attendee, out long? deptId, out long? tagId, out DateTime? fromDate, out DateTime? toDate) {
            attendee = null;
            deptId = tagId = null;
            toDate = fromDate = null;

            var rb = spAttendees.Children.OfType<RadioButton>().FirstOrDefault(r => r.IsChecked == true);
            if (rb != null) {
                if (rb == rbDept) {
                    deptId = (cmbDept.SelectedItem as clsDepartment).Id;
                } else if (rb == rbSearch) {
                    if (lbAttendees.SelectedIndex == -1) {
                        ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Please select an attendee to print badge for."));
                        return false;
                    }
                    attendee = (clsAttendee)lbAttendees.SelectedItem;
                } else if (rb == rbTag) {
                    tagId = (cmbTags.SelectedItem as clsTag).Id;
                } else if (rb == rbBetweenDates) {
                    fromDate = dpFrom.SelectedDate;
                    toDate = dpTo.SelectedDate;
                }
            }
            return true;
        }

        /// <summary>
        /// A single attendee skips the query. Sort is the combo item's column (its Tag), order the
        /// item text "ASC"/"DESC". Returns null after showing a message when nothing
        /// matches, so callers must check for null.
        /// </summary>
        private List<clsAttendee> getEmployeeToPrint(clsAttendee employee, long? deptId,long? tagId, DateTime? fromDate, DateTime? toDate) {

            List<clsAttendee> attendees = null;
            if(employee == null) {
                attendees = tblAttendee.getAttendeesByDateRange(deptId, tagId, isActive: true, sortByColumn: (cmbSortBy.SelectedItem as System.Windows.Controls.ComboBoxItem).Tag.ToString(),
                    orderBy: (cmbOrderBy.SelectedItem as System.Windows.Controls.ComboBoxItem).Content.ToString(), fromDate: fromDate, toDate: toDate).ToList();
            } else {
                attendees = new List<clsAttendee>();
                attendees.Add(employee);
            }
            if (attendees.Count == 0) {
                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "No Attendees found."));
                return null;
            }

            return attendees;
        }

        private void saveAsOrPrint(bool isPrint) {
            clsAttendee attendee = null;
            long? deptId = null, tagId = null;
            DateTime? fromDate = null;
            DateTime? toDate = null;
            // A false result means a message has already been shown, so nothing more is done.
            if (validate(out attendee, out deptId, out tagId, out fromDate, out toDate)) {
                var attendees = getEmployeeToPrint(attendee, deptId, tagId, fromDate, toDate);
                if (attendees != null) {
                    if (isPrint) {
                        try {
                            // The busy indicator is raised before PrintHelper is built and cleared
                            // in finally, so it drops even when printing throws. The exception
                            // text is appended to the error message.
                            biBusy.IsBusy = true;
                            PrintHelper.PrintHelper printHelper = new PrintHelper.PrintHelper(_badge, attendees);
                            printHelper.printDoc(true, string.Empty);
                        } catch (Exception ex) {
                            ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "The badges could not be printed. " + ex.Message));
                        } finally {
                            biBusy.IsBusy = false;
                        }
                    } else {
                        SaveFileDialog saveFileDialog = new SaveFileDialog();
                        saveFileDialog.Filter = "Pdf Files|*.pdf";
                        // Cancelling the save dialog does nothing and leaves this dialog open.
                        if (saveFileDialog.ShowDialog() == true) {
                            try {
                                biBusy.IsBusy = true;
                                PrintHelper.PrintHelper printHelper = new PrintHelper.PrintHelper(_badge, attendees);
                                printHelper.generatePdf(saveFileDialog.FileName);
                            } catch (Exception ex) {
                                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "The PDF could not be made or opened. " + ex.Message));
                            } finally {
                                biBusy.IsBusy = false;
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Clearing the text fires tbSearch_TextChanged, which collapses and empties the results
        /// list, so a later search starts clean.
        /// </summary>
        private void rbSearch_Unchecked(object sender, RoutedEventArgs e) {
            tbSearch.Text = string.Empty;
        }
    }
}
