/*
 * Imports attendees from a CSV file chosen in a file dialog. btnSelectFile_Click stores the path.
 * btnUpload_Click reads the file with TextFieldParser and maps six columns by position to a new
 * attendee. It checks each attendee against stored emails, attendee IDs and badge IDs, then
 * against the trial limit, and adds it. Rows that cannot be read, that clash, that hit the limit
 * or that fail to save are collected with their message. They are shown in a grid with a count
 * summary and a message box.
 */
using Microsoft.VisualBasic.FileIO;
using RenriNor.EventAttendanceDB;
using RenriNor.Enums;
using RenriNor.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace EventAttendance.Pages
{
    /// <summary>
    /// Interaction logic for AttendeeUpload.xaml
    /// </summary>
    public partial class AttendeeUpload : Page, INotifyPropertyChanged
    {
        DlgViewModel _ViewModel;

        /// <summary>
        /// Path from the last file dialog closed with OK. It is null until then, and
        /// btnUpload_Click refuses to run without it.
        /// </summary>
        string _selectedFilePath;

        public AttendeeUpload()
        {
            InitializeComponent();
            VM = new DlgViewModel(this);
            VM.Title = this.Title;
        }

        public DlgViewModel VM
        {
            get { return _ViewModel; }
            set
            {
                _ViewModel = value;
                OnPropertyChanged("VM");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private void btnSelectFile_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.DefaultExt = ".csv";
            dlg.Filter = "CSV Files (*.csv)|*.csv";
            // ShowDialog returns a bool?; only true replaces the path, so cancelling keeps an
            // earlier choice.
            if (dlg.ShowDialog() == true)
            {
                _selectedFilePath = dlg.FileName;
                txtFileName.Text = dlg.FileName;
            }
        }

        /// <summary>
        /// The first row is a header. Each further row is checked against the stored attendees
        /// and added when nothing clashes; rows that fail are listed with their error. The import
        /// stops at the first row refused by the trial attendee limit.
        /// </summary>
        private void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(_selectedFilePath))
            {
                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.WarningMsg, "Please select a CSV file to upload."));
                return;
            }

            var failedRows = new List<clsAttendee>();
            int addedCount = 0;
            // The using block disposes the parser and closes the file even when a row throws.
            using (TextFieldParser parser = new TextFieldParser(_selectedFilePath))
            {
                parser.TextFieldType = FieldType.Delimited;
                parser.SetDelimiters(",");
                // With quoted fields, a value such as "Acme, Inc." stays one field instead of
                // splitting at its comma.
                parser.HasFieldsEnclosedInQuotes = true;

                // Skips the header row. For an empty file the loop never runs, and the result is 0
                // uploaded and 0 failed, shown as a success.
                if (!parser.EndOfData)
                    parser.ReadFields();

                while (!parser.EndOfData)
                {
                    string[] fields;
                    try
                    {
                        // An unreadable row, such as one with an unclosed quote, throws
                        // MalformedLineException. It is recorded with its line number and the
                        // import goes on.
                        fields = parser.ReadFields();
                    }
                    catch (MalformedLineException ex)
                    {
                        failedRows.Add(new clsAttendee { UploadErrorMsg = "Line " + ex.LineNumber + " could not be read." });
                        continue;
                    }
                    // Blank lines and rows of empty fields are skipped without being counted as
                    // failures.
                    if (fields == null || fields.All(string.IsNullOrWhiteSpace))
                        continue;

                    // Column order is first name, last name, company, email, attendee ID, badge
                    // ID. Extra columns are ignored and missing ones become empty through
                    // getField.
                    var attendee = new clsAttendee
                    {
                        FirstName = getField(fields, 0),
                        LastName = getField(fields, 1),
                        Company = getField(fields, 2),
                        EmailAddress = getField(fields, 3),
                        AttendeeID = getField(fields, 4),
                        BadgeID = getField(fields, 5)
                    };

                    // Each row that passes is added before the next row is read, so a later row
                    // repeating an earlier row's email or ID is caught as already existing.
                    attendee.UploadErrorMsg = validateAttendee(attendee);
                    if (attendee.UploadErrorMsg.Length > 0)
                    {
                        failedRows.Add(attendee);
                        continue;
                    }

                    // As in AttendeeAddEdit, nothing is saved once the limit is exceeded.
                    if (Helper.CheckIfAttendeeLimitExceeded(true))
                    {
                        // Breaking here leaves the remaining rows neither added nor listed as
                        // failed, so the summary counts only the rows read so far.
                        attendee.UploadErrorMsg = "Attendee limit exceeded.";
                        failedRows.Add(attendee);
                        break;
                    }

                    if (string.IsNullOrEmpty(attendee.BadgeID))
                        attendee.BadgeID = tblAttendee.GenerateNewBadgeID(8);
                    attendee.IsActive = true;
                    attendee.CreatedOn = DateTime.Now;

                    // A result above 0 counts as added.
                    if (tblAttendee.add(attendee) > 0)
                        addedCount++;
                    else
                    {
                        attendee.UploadErrorMsg = "Some error occurred while Adding Attendee.";
                        failedRows.Add(attendee);
                    }
                }
            }

            dgFailedRows.ItemsSource = failedRows;
            // The failure grid is shown only when at least one row failed.
            dgFailedRows.Visibility = failedRows.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            txtResult.Text = addedCount + " attendee(s) uploaded, " + failedRows.Count + " row(s) failed.";
            // Any failed row turns the final message into a warning; otherwise it is a success.
            ModalWithPage.ShowModalWithPage(new CustomMessageBox(failedRows.Count == 0 ? (int)enumMessageType.SuccessMsg : (int)enumMessageType.WarningMsg, txtResult.Text));
        }

        private static string getField(string[] fields, int index)
        {
            // Trims the value and returns empty past the end of the row. For a row of 4 fields,
            // index 5 gives "".
            return index < fields.Length ? fields[index].Trim() : "";
        }

        /// <summary>
        /// A new attendee has no id yet, so 0 is passed and no row is left out of the checks.
        /// Blank values are not checked; a blank badge is generated later.
        /// </summary>
        private static string validateAttendee(clsAttendee attendee)
        {
            // All clashes are collected and joined with spaces, e.g. "Email address already
            // exists. Badge ID already exists." An empty result means the row may be added.
            var errors = new List<string>();
            if (!string.IsNullOrEmpty(attendee.EmailAddress) && tblAttendee.checkIfEmailExists(attendee.EmailAddress, 0))
                errors.Add("Email address already exists.");
            if (!string.IsNullOrEmpty(attendee.AttendeeID) && tblAttendee.checkIfAttendeeIDExists(attendee.AttendeeID, 0))
                errors.Add("Attendee ID already exists.");
            if (!string.IsNullOrEmpty(attendee.BadgeID) && tblAttendee.checkIfBadgeIDExists(attendee.BadgeID, 0))
                errors.Add("Badge ID already exists.");
            return string.Join(" ", errors);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as ModalWithPage).PageReturn(false);
        }
    }
}
