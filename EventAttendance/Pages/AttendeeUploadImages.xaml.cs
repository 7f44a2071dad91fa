/*
 * Links attendees to photo files in bulk. The user picks a source folder and an ID type, and the
 * upload goes through each file in that folder. Each .jpg, .jpeg or .png file whose name before
 * the first dot matches an attendee id of that type is copied into the application's images
 * folder, and the attendee's Photo is set to the file name. The folder path chosen in
 * hlSelectFolfer_Click is the state btnUpload_Click depends on. Copy or update failures are
 * collected and shown in one message after the loop.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using RenriNor.Enums;
using RenriNor.Model;
using System.Security.AccessControl;
using System.Security.Principal;
using RenriNor.EventAttendanceDB;
using System.Windows.Documents.DocumentStructures;
using EAPUtils;

namespace EventAttendance.Pages
{
    /// <summary>
    /// Interaction logic for AttendeeUploadImages.xaml
    /// </summary>
    public partial class AttendeeUploadImages : Page, INotifyPropertyChanged
    {
        DlgViewModel _ViewModel;

        /// <summary>
        /// Empty until a folder is chosen; btnUpload_Click refuses to run while it is empty.
        /// </summary>
        string _selectedFolderPath;

        public AttendeeUploadImages()
        {
            InitializeComponent();
            // The view model gets a reference to this page; VM raises PropertyChanged so bindings
            // to it refresh.
            VM = new DlgViewModel(this);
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


        /// <summary>
        /// Both checks run before anything else, so with no folder and no type the user sees two
        /// messages one after the other and nothing is uploaded.
        /// </summary>
        private void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            //Get selected image type
            ComboBoxItem selectedIdTemplate = (ComboBoxItem)cmbPrefixType.SelectedItem;
            // The ID type is taken from the x:Name of the selected ComboBoxItem, not from its
            // displayed text.
            string type = selectedIdTemplate != null ? selectedIdTemplate.Name : string.Empty;
            bool filesUploaded = true;
            //Validation

            if (string.IsNullOrEmpty(_selectedFolderPath))
            {
                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.WarningMsg, "Please Select Folder to upload images"));
                filesUploaded = false;
            }


            if (string.IsNullOrEmpty(type))
            {
                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Please Select Type of ID to upload images"));
                filesUploaded = false;
            }


            if (filesUploaded)
            {
                // GetFiles without a search option lists only files directly in the folder;
                // subfolders are not searched.
                string[] fileNames = Directory.GetFiles(_selectedFolderPath);

                bool isOverrideExisting = chkIsOverrideExisting.IsChecked.Value;

                // "BadgeId" maps to 1 and "SecondaryId" to 2; any other item name leaves 0, which
                // is still passed to the lookup.
                short idType = 0;
                if (type.Equals("BadgeId")) idType = 1;
                else if (type.Equals("SecondaryId")) idType = 2;

                int fileCount = 0;
                string failedFiles = string.Empty;

                foreach (string fileNameWithLocation in fileNames)
                {
                    FileInfo fileInfo = new FileInfo(fileNameWithLocation);
                    // The destination folder is fetched and created if needed inside the loop,
                    // once per file.
                    string folderPath = EAPUtils.Utils.GetImagesFolder();

                    if (!Directory.Exists(folderPath))
                    {
                        Directory.CreateDirectory(folderPath);
                    }

                    string extensionType = fileInfo.Extension;
                    // ToLower makes the check case-insensitive, so "PHOTO.JPG" passes; other file
                    // types are skipped without a message.
                    if (extensionType.ToLower().Equals(".jpg") || extensionType.ToLower().Equals(".jpeg") || extensionType.ToLower().Equals(".png"))
                    {
                        string fileName = fileInfo.Name;
                        // The id is the text before the first dot: "1234.front.jpg" looks up
                        // "1234", while the copy keeps the full name "1234.front.jpg".
                        string[] strFileName = fileName.Split('.');

                        //Check id exist in DB or not
                        clsAttendee attendee = tblAttendee.getAttendeeById(strFileName[0], idType);
                        // Files with no matching attendee are skipped silently and not reported as
                        // failed.
                        if (attendee == null)
                            continue;

                        //Get destination path to copy uploaded image into specified folder
                        string destPath = System.IO.Path.Combine(folderPath, fileName);

                        // The copy and the database update share one try, so an update failure
                        // after a successful copy is also listed as not uploaded.
                        try
                        {
                            //Copy file to destination folder
                            File.Copy(fileNameWithLocation, destPath, isOverrideExisting);

                            //Update file name in the DB
                            attendee.Photo = fileName;
                            tblAttendee.update(attendee);

                            fileCount++;
                        }
                        catch (Exception ex)
                        {
                            // When the file already exists and overwriting is off
                            // (ERROR_FILE_EXISTS, whatever the display language), the existing
                            // image is kept, but the attendee is still linked to the file name.
                            // Any other failure leaves that attendee unchanged and is reported.
                            if (ex.HResult == unchecked((int)0x80070050))
                            {
                                attendee.Photo = fileName;
                                tblAttendee.update(attendee);
                                fileCount++;
                            }
                            else
                                failedFiles += fileName + ": " + ex.Message + Environment.NewLine;
                        }
                    }
                }
                // Success is not announced; the message appears only when at least one file
                // failed.
                if (failedFiles.Length > 0)
                    ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "These images were not uploaded:" + Environment.NewLine + failedFiles));
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as ModalWithPage).PageReturn(false);
        }

        /// <summary>
        /// The using block disposes the WinForms dialog after it closes.
        /// </summary>
        private void hlSelectFolfer_Click(object sender, RoutedEventArgs e)
        {
            using (var fbd = new FolderBrowserDialog())
            {
                DialogResult result = fbd.ShowDialog();

                // Cancelling or getting a blank path keeps any earlier folder choice.
                if (result == DialogResult.OK && !string.IsNullOrWhiteSpace(fbd.SelectedPath))
                {
                    _selectedFolderPath = fbd.SelectedPath;
                    btnSelectFolder.Content = "Change Selected Folder";
                }
            }
        }

    }
}
