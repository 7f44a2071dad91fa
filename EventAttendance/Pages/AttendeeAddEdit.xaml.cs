/*
 * Adds, edits or views one attendee on a WPF page. The attendee object is bound as DataContext to
 * the form, departments and tags are loaded from the database into combo boxes, and a photo can
 * come from a file dialog or a webcam snapshot. Each constructor sets the attendee and state and
 * then calls initUI, which rebinds the form, fills the camera list and empties the temp image
 * folder. ImagePath links the browse and capture handlers to saving: on save, any chosen image is
 * copied into the images folder, then the attendee and its tag rows are written, and true is
 * returned to the hosting ModalWithPage held in the page's Tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;

using RenriNor.Enums;
using RenriNor.Model;
using EventAttendanceDB = RenriNor.EventAttendanceDB;
using System.IO;
using Xceed.Wpf.Toolkit;
using EAPUtils;

namespace EventAttendance.Pages
{
    /// <summary>
    /// Interaction logic for AttendeeAddEdit.xaml
    /// </summary>
    public partial class AttendeeAddEdit : Page
    {
        #region Class Members
        /// <summary>
        /// Department list loaded by resetDataContext and used as the department combo's source.
        /// </summary>
        private List<clsDepartment> cmbDepartmentList;
        /// <summary>
        /// Tags shown in cmb_Tags; UpdateTagList checks and selects items of this same list, so
        /// they must be the instances that are bound.
        /// </summary>
        private List<clsTag> chkListTags;
        /// <summary>
        /// The attendee bound to main_binding; replaced by a new instance after a successful save
        /// or on reset.
        /// </summary>
        private clsAttendee _attendee;
        /// <summary>
        /// New starts at 1, so Edit is 2 and View is 3.
        /// </summary>
        public enum enumState
        { 
            New = 1,
            Edit ,
            View
        }

        /// <summary>
        /// Constructors assign this field directly, so no change notice is raised for the initial
        /// state.
        /// </summary>
        private enumState _State = enumState.New;
        /// <summary>
        /// The setter raises notices for the three derived flags, since each is computed from State
        /// and has no setter of its own.
        /// </summary>
        public enumState State
        {
            get
            {
                return _State;
            }
            set
            {
                _State = value;
                OnPropertyChanged("IsEdit");
                OnPropertyChanged("IsNew");
                OnPropertyChanged("IsView");
            }
        }
        public bool IsEdit
        {
            get
            {
                return State == enumState.Edit;
            }
        }
        public bool IsNew
        {
            get
            {
                return State == enumState.New;
            }
        }
        public bool IsView
        {
            get
            {
                return State == enumState.View;
            }
        }
        /// <summary>
        /// Full path of the image chosen by browse or captured from the camera; null or empty means
        /// prepareAttendee copies nothing.
        /// </summary>
        string ImagePath { get; set; }
        private DlgViewModel _ViewModel;
        public DlgViewModel VM
        {
            get
            {
                return _ViewModel;
            }
            set
            {
                _ViewModel = value;
                OnPropertyChanged("VM");
            }
        }

        private System.ComponentModel.ICollectionView _ChildrenCollection;
        #endregion

        #region Constructor

        //For New Attendee
        public AttendeeAddEdit()
        {
            // State stays New and no tags are preselected.
            InitializeComponent();
            VM = new DlgViewModel(this);
            _attendee = new clsAttendee();
            initUI();
        }

        //For Edit the Attendee
        public AttendeeAddEdit(clsAttendee attendee)
        {
            InitializeComponent();
            VM = new DlgViewModel(this);
            _attendee = attendee;
            _State = enumState.Edit;
            initUI();

            // The tag list is assigned to cmb_Tags before UpdateTagList runs, because the items it
            // selects must come from the bound list.
            chkListTags = EventAttendanceDB.tblTag.getAll().ToList();
            cmb_Tags.ItemsSource = chkListTags;
            UpdateTagList(attendee.ID);
        }
        public void UpdateTagList(long attendeeId)
        {
            // Loads the attendee's tag links once, then matches each tag by Id; e.g. links for
            // tags 2 and 5 check and select those two items and leave the others as they are.
            var AttendeeTagList = EventAttendanceDB.tblAttendeeTag.getByAttendeeId(attendeeId).ToList();
            foreach (var item in chkListTags)
            {
                var tag = AttendeeTagList.Where(x => x.TagID == item.Id && x.AttendeeID == attendeeId).FirstOrDefault();
                if (tag != null)
                {
                    item.IsChecked = true;
                    cmb_Tags.SelectedItems.Add(item);
                }
            }
        }

        /// <summary>
        /// Unlike the edit constructor, this one does not preselect the attendee's tags.
        /// </summary>
        public AttendeeAddEdit(clsAttendee attendee,enumState state)
        {
            InitializeComponent();
            VM = new DlgViewModel(this);
            _attendee = attendee;
            _State = state;
            initUI();
        }
        public System.ComponentModel.ICollectionView ChildrenCollection
        {
            get
            {
                return _ChildrenCollection;
            }
            set
            {
                _ChildrenCollection = value;
                OnPropertyChanged("ChildrenCollection");
            }
        }
        /// <summary>
        /// The form is rebound and lists reloaded first; emptying the temp folder at the end drops
        /// captured images from earlier use of the page.
        /// </summary>
        private void initUI()
        {
            resetDataContext();
            ChildrenCollection = System.Windows.Data.CollectionViewSource.GetDefaultView(_attendee);
            InitializeComboBox();
            ClearAttendeeImgTempFolder();
        }
        private void resetDataContext()
        {
            //Clears the binding context
            main_binding.DataContext = null;
            // Setting null first makes the bindings refresh even when the same attendee object is
            // assigned again.
            main_binding.DataContext = _attendee;
            
            //Department ComboBox
            cmbDepartmentList = EventAttendanceDB.tblDepartment.getAll().ToList();
            cmb_Department.ItemsSource = cmbDepartmentList;

            //Tag Checklist
            chkListTags = EventAttendanceDB.tblTag.getAll().ToList();
            cmb_Tags.ItemsSource = chkListTags;
        }
		#endregion

		#region Properties

		/// <summary>
		/// Static, so one flag is shared by every instance of the page.
		/// </summary>
		public static bool IsDataModified { get; set; }

		#endregion

        #region Event Handling

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name; with no subscribers nothing happens.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Control Events

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The form is validated first and IsValid then decides whether anything is
                // written; an invalid form leaves the handler with no change.
                VM.ValidateBinding(main_binding);

                if (VM.IsValid(main_binding) == true)
                {
                    // Runs before the database write so Photo already holds the copied file's name
                    // when the attendee is stored.
                    prepareAttendee();

                    // Each selected tag becomes one attendee-tag row after the attendee row is
                    // written.
                    List<clsTag> tagList = new List<clsTag>();
                    foreach (var item in cmb_Tags.SelectedItems)
                    {
                        tagList.Add((clsTag)item);
                    }

                    var attendee = _attendee;
                    // Saving makes an inactive attendee active again, so the trial limit applies
                    // as it does when adding.
                    if (attendee.ID > 0 && !attendee.IsActive && Helper.CheckIfAttendeeLimitExceeded(true))
                        return;
                    // Set in both add and edit, so every saved attendee is active.
                    attendee.IsActive = true;

                    // A new eight-character badge is generated only when none exists, so an
                    // existing badge is kept.
                    if (string.IsNullOrEmpty(attendee.BadgeID))
                        attendee.BadgeID = EventAttendanceDB.tblAttendee.GenerateNewBadgeID(8);
                    // An ID above zero means the attendee already has a row; zero or less means
                    // add.
                    if (attendee.ID > 0)
                    {
                        //Edit attendee
                        if (EventAttendanceDB.tblAttendee.update(attendee))
                        {
                            // Tag links are replaced, not merged: all rows for the attendee are
                            // deleted and one is inserted per selected tag, so an empty selection
                            // leaves no tags.
                            EventAttendanceDB.tblAttendeeTag.delete(attendee.ID);
                            foreach (clsTag tag in tagList)
                            {
                                clsAttendeeTag tempAttendTag = new clsAttendeeTag();
                                tempAttendTag.AttendeeID = attendee.ID;
                                tempAttendTag.TagID = tag.Id;
                                EventAttendanceDB.tblAttendeeTag.insertAttendeeTag(tempAttendTag);
                            }
                            ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.SuccessMsg, "Attendee Updated Successfully."));
                            // The page's attendee is replaced and AttendeeList's flag set before
                            // the host is told the save succeeded.
                            _attendee = new clsAttendee();
                            AttendeeList.IsDataModified = true;
                            (this.Tag as ModalWithPage).PageReturn(true);
                        }
                        else
                        {
                            ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Some error occurred while Updating Tag."));
                        }
                    }
                    else
                    {
                        //Add Mode

                        attendee.CreatedOn = DateTime.Now;

                        // In add mode the limit is checked after CreatedOn is set but before any
                        // row is written; when exceeded, nothing is stored.
                        var AttendeeCredLimitExceed = Helper.CheckIfAttendeeLimitExceeded(true);
                        if (AttendeeCredLimitExceed == true)
                        {
                            return;
                        }

                        // A positive returned ID means success, and the tag rows are linked to
                        // this returned ID.
                        var Id = EventAttendanceDB.tblAttendee.add(attendee);
                        
                        if (Id > 0)
                        {
                            foreach (clsTag tag in tagList)
                            {
                                clsAttendeeTag tempAttendTag = new clsAttendeeTag();
                                tempAttendTag.AttendeeID = Id;
                                tempAttendTag.TagID = tag.Id;
                                EventAttendanceDB.tblAttendeeTag.insertAttendeeTag(tempAttendTag);
                            }

                            ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.SuccessMsg, "Attendee Added successfully."));
                            _attendee = new clsAttendee();
                            AttendeeList.IsDataModified = true;
                            (this.Tag as ModalWithPage).PageReturn(true);
                        }
                        else
                        {
                            ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Some error occurred while Adding Tag."));
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// One shared Random serves every RandomString call, so quick successive calls do not reuse
        /// a seed.
        /// </summary>
        private static Random random = new Random();
        /// <summary>
        /// A missing folder is skipped; a file whose delete fails with an in-use message is left in
        /// place, while other errors propagate.
        /// </summary>
        public void ClearAttendeeImgTempFolder()
        {
            string folderPath = Utils.GetTempImagesFolder();
            DirectoryInfo di = new DirectoryInfo(folderPath);
            if (Directory.Exists(folderPath))
            {
                foreach (FileInfo file in di.GetFiles())
                {
                    try
                    {
                        file.Delete();
                    }
                    catch (Exception ex)
                    {
                        if (ex.Message.Contains("it is being used by another process"))
                        {
                            //leave the file while it is in use
                        }
                        else
                        {
                            //other error, that should be handled
                            throw ex;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Each character is picked independently from 36 symbols; e.g. length 6 gives 36^6 =
        /// 2,176,782,336 possible names.
        /// </summary>
        public static string RandomString(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            return new string(Enumerable.Repeat(chars, length)
              .Select(s => s[random.Next(s.Length)]).ToArray());
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (IsEdit)
            {
                State = enumState.New;
                (this.Tag as ModalWithPage).PageReturn(false);
            }
            else
                (this.Tag as ModalWithPage).PageReturn(false);
        }

        private void BrowseImgButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
                // Set filter for file extension and default file extension
                dlg.DefaultExt = ".png";
                // Two filter entries, so the dialog offers PNG or JPG files.
                dlg.Filter = "PNG Files (*.png)|*.png|JPG Files (*.jpg)|*.jpg";

                // Display OpenFileDialog by calling ShowDialog method
                Nullable<bool> result = dlg.ShowDialog();

                // Get the selected file name and display it in the image
                if (result == true)
                {
                    // Open document
                    ImagePath = dlg.FileName;
                    // The picked file stays where it is until prepareAttendee copies it on save;
                    // an unreadable image throws and is rethrown.
                    ImageSource imgSource = new BitmapImage(new Uri(ImagePath));
                    AttendeeImg.Source = imgSource;
                }
            }
            catch (Exception)
            {

                throw;
            }
        }
        /// <summary>
        /// Copies the image at ImagePath into the images folder as AttendeeID plus the source's
        /// extension, overwriting any file of that name, and stores only that name in Photo; e.g.
        /// AttendeeID 42 and a source ending in .png give "42.png".
        /// </summary>
        private void prepareAttendee()
        {
            string path = ImagePath;
            if (!string.IsNullOrWhiteSpace(path))
            {
                FileInfo f = new FileInfo(path);

                string imgFolderPath = Utils.GetImagesFolder();
                // The images folder is created on first use.
                if (!Directory.Exists(imgFolderPath))
                {
                    Directory.CreateDirectory(imgFolderPath);
                }

                string thumbNailFileName = _attendee.AttendeeID + f.Extension;
                
                string thumbNailFilePath = System.IO.Path.Combine(imgFolderPath, thumbNailFileName);

                File.Copy(path, thumbNailFilePath, true);
                _attendee.Photo = thumbNailFileName;
            }
        }
		private void btnReset_Click(object sender, RoutedEventArgs e)
		{
			// This discards unsaved edits, the tag selection and a chosen image; State is not changed.
			_attendee = new clsAttendee();
			// With an empty ImagePath the next save copies no image.
			ImagePath = "";
			initUI();
		}

		private void CaptureImageButton_Click(object sender, RoutedEventArgs e)
		{
			// The camera chosen in the combo; null when no capture device was found.
			WebEye.Controls.Wpf.WebCameraId cameraId = (WebEye.Controls.Wpf.WebCameraId)comboBox.SelectedItem;
			if (cameraId == null)
			{
				//No Camera Device present to take Photo
				ModalWithPage.ShowModalWithPage(new Pages.CustomMessageBox((int)enumMessageType.WarningMsg, "No Image Capturing device detected."));
			}
			else
			{
				// The capture panel replaces the form and buttons until a snapshot is taken or
				// capture is closed.
				stkPanelImageCapture.Visibility = System.Windows.Visibility.Visible;
				stkPnlAttendeeBasicInfo.Visibility = System.Windows.Visibility.Hidden;
				stkPnlBtns.Visibility = System.Windows.Visibility.Hidden;

				//delay the webcamera to load
				var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
				timer.Start();
				// The handler stops the timer first, so StartCapture runs only once, about a
				// second after the panel is shown.
				timer.Tick += (s, args) =>
				{
					timer.Stop();
					webCameraControl.StartCapture(cameraId);
				};
			}
		}

		private void InitializeComboBox()
		{
			// The first device is selected; with none, SelectedItem stays null, which the capture
			// button reports as no device.
			comboBox.ItemsSource = webCameraControl.GetVideoCaptureDevices();
			if (comboBox.Items.Count > 0)
			{
				comboBox.SelectedItem = comboBox.Items[0];
			}
		}

		private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		/// <summary>
		/// Saves the current camera frame as JPEG under a random six-character name in the temp
		/// folder, shows it, then stops capture and restores the form.
		/// </summary>
		private void OnImageButtonClick(object sender, RoutedEventArgs e)
		{
			try
			{
				System.Drawing.Bitmap bmp = webCameraControl.GetCurrentImage();


				string imgFolderPath = Utils.GetTempImagesFolder();

				if (!Directory.Exists(imgFolderPath))
				{
					Directory.CreateDirectory(imgFolderPath);
				}

				string thumbNailFileName = RandomString(6) + ".jpeg";
				ImagePath = System.IO.Path.Combine(imgFolderPath, thumbNailFileName);
				// CreateNew throws if a file with that name exists; the catch then clears
				// ImagePath and rethrows.
				FileStream imgStream = File.Open(ImagePath, FileMode.CreateNew);

				bmp.Save(imgStream, System.Drawing.Imaging.ImageFormat.Jpeg);

				// The bitmap and stream are released before WPF reads the file back by its path.
				bmp.Dispose();
				imgStream.Close();

				//load the temp image file to imageview
				ImageSource image = new BitmapImage(new Uri(ImagePath));
				AttendeeImg.Source = image;

				webCameraControl.StopCapture();
				stkPanelImageCapture.Visibility = System.Windows.Visibility.Hidden;
				stkPnlAttendeeBasicInfo.Visibility = System.Windows.Visibility.Visible;
				stkPnlBtns.Visibility = System.Windows.Visibility.Visible;
			}
			catch (Exception)
			{
				// Clearing ImagePath keeps prepareAttendee from copying a file that may be partial
				// or missing.
				ImagePath = "";
				throw;
			}
		}

		/// <summary>
		/// Stops the camera and restores the form without changing ImagePath or the shown image.
		/// </summary>
		private void btnCloseImageCapture_Click(object sender, RoutedEventArgs e)
		{
			webCameraControl.StopCapture();
			stkPanelImageCapture.Visibility = System.Windows.Visibility.Hidden;
			stkPnlAttendeeBasicInfo.Visibility = System.Windows.Visibility.Visible;
			stkPnlBtns.Visibility = System.Windows.Visibility.Visible;
		}

		private void btnRemoveSelImg_Click(object sender, RoutedEventArgs e)
        {
            // Pack URI of the placeholder image built into the application.
            Uri uri = new Uri("pack://application:,,,/EventAttendance;component/Res/user-placeholder.jpg", UriKind.RelativeOrAbsolute);
            var _imageSource = new BitmapImage();
            _imageSource.BeginInit();
            // OnLoad reads the image fully at EndInit, and IgnoreImageCache bypasses any copy
            // already in the image cache.
            _imageSource.CacheOption = BitmapCacheOption.OnLoad;
            _imageSource.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
            _imageSource.UriSource = uri;
            _imageSource.EndInit();
            AttendeeImg.Source = _imageSource;
            // An empty Photo marks the attendee as having no picture, and no chosen image is
            // copied on save.
            _attendee.Photo = "";
            ImagePath = "";
        }
        #endregion
    }
}
