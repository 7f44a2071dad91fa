/*
 * Edits one image placed on a badge designer. The constructor copies size, centring and aspect
 * settings from the clsElement into the form. Browse loads a new picture and fills in a size
 * capped by the designer area, and Save writes the form back to both the Image and the clsElement.
 * Save and Delete both close the hosting ModalWithPage with true, so _isDeleted is what tells them
 * apart. With the aspect box checked, Save goes through maintainAspectRatio, which divides by the
 * loaded Source's size, so an image Source must be set first.
 */
using System.Windows.Controls;
using RenriNor.Enums;
using RenriNor.Model;
using System.ComponentModel;
using Microsoft.Win32;
using System.Windows.Media.Imaging;
using System;

namespace EventAttendance {
    public partial class ImageConfig : Page, INotifyPropertyChanged {
        public Image _img { get; set; }
        public clsElement _element { get; set; }
        public bool _isDeleted { get; set; }
        /// <summary>
        /// Designer area bounds, copied once from the element; Browse uses them as the size cap.
        /// </summary>
        public double _designerHeight { get; set; }
        public double _designerWidth { get; set; }
        private DlgViewModel _ViewModel;
        public DlgViewModel VM {
            get { return _ViewModel; }
            set { _ViewModel = value; OnPropertyChanged("VM"); }
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName) {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public ImageConfig(Image img, clsElement element) {
            InitializeComponent();
            VM = new DlgViewModel(this);

            _img = img;
            _element = element;

            _designerHeight = element.designerHeight;
            _designerWidth = element.designerWidth;
            // Shows the designer size while the flag is set; Save clears it, so later openings
            // show the image's rendered size. The "#.00" format rounds to two places and drops a
            // leading zero, e.g. 0.5 shows as ".50".
            if (_element.isShowDesignerSize) {
                tbWidth.Text = _designerWidth.ToString("#.00");
                tbHeight.Text = _designerHeight.ToString("#.00");
            } else {
                tbWidth.Text = _img.ActualWidth.ToString("#.00");
                tbHeight.Text = _img.ActualHeight.ToString("#.00");
            }

            cbHCenter.IsChecked = _element.isHCenter;
            cbVCenter.IsChecked = _element.isVCenter;
            cbMaintainAspectRatio.IsChecked = _element.isMaintainAspectRatio;

            txtMaxSizeRatio.Text = "The imege will resize to fit between " + _designerWidth.ToString("#.00") + " x " + _designerHeight.ToString("#.00");
        }
        private void btnLblSave_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Empty or non-numeric sizes are refused before anything is saved.
            double width, height;
            if (!double.TryParse(tbWidth.Text, out width) || !double.TryParse(tbHeight.Text, out height)) {
                ModalWithPage.ShowModalWithPage(new Pages.CustomMessageBox((int)enumMessageType.ErrorMsg, "Width and height must be numbers."));
                return;
            }
            // With aspect kept, the typed width and height only act as a bounding box; the size
            // applied comes from maintainAspectRatio.
            if (cbMaintainAspectRatio.IsChecked == true) {
                double newWidth, newHeight;
                maintainAspectRatio(out newWidth, out newHeight);
                _img.Width = newWidth;
                _img.Height = newHeight;
                _element.isMaintainAspectRatio = true;
            } else {
                _img.Width = width;
                _img.Height = height;
                _element.isMaintainAspectRatio = false;
            }

            _element.isHCenter = cbHCenter.IsChecked.Value;
            _element.isVCenter = cbVCenter.IsChecked.Value;
            // Cleared so the next opening of this dialog shows the size just applied rather than
            // the designer size.
            _element.isShowDesignerSize = false;
            (this.Tag as ModalWithPage).PageReturn(true);
        }
        private void btnDeleteControl_Click(object sender, System.Windows.RoutedEventArgs e) {
            _isDeleted = true;
            (this.Tag as ModalWithPage).PageReturn(true);
        }

        private void btnBrowse_Click(object sender, System.Windows.RoutedEventArgs e) {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "Select an image";
            openFileDialog.Filter = "All supported graphics|*.jpg;*.jpeg;*.png|" + "JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg|Portable Network Graphic (*.png)|*.png";
            if (openFileDialog.ShowDialog() == true) {
                _element.imagePath = openFileDialog.FileName;
                _img.Source = new BitmapImage(new Uri(openFileDialog.FileName));
                lblImageSource.Content = openFileDialog.FileName;
                lblImageSource.Visibility = System.Windows.Visibility.Visible;
                // Check if the image is bigger than the Designer if it is then scale down
                if (_img.Source.Height >= _designerHeight || _img.Source.Width >= _designerWidth) {
                    _img.Height = _designerHeight;
                    _img.Width = _designerWidth;
                    tbWidth.Text = _designerWidth.ToString("#.00");
                    tbHeight.Text = _designerHeight.ToString("#.00");
                } else {
                    tbWidth.Text = _img.Source.Width.ToString("#.00");
                    tbHeight.Text = _img.Source.Height.ToString("#.00");
                }
            } 
        }

        /// <summary>
        /// Scales the source by the smaller of the two box-to-source ratios so it fits inside the
        /// typed box. Example: a source of 800x600 with a box of 400x400 gives ratios 0.5 and
        /// 0.667, so 0.5 is used and the result is 400x300. The int cast truncates, so 333.9
        /// becomes 333.
        /// </summary>
        public void maintainAspectRatio(out double newWidth, out double newHeight) {
            double ratioX = double.Parse(tbWidth.Text) / _img.Source.Width;
            double ratioY = double.Parse(tbHeight.Text) / _img.Source.Height;
            double ratio = Math.Min(ratioX, ratioY);
            newWidth = (int)(_img.Source.Width * ratio);
            newHeight = (int)(_img.Source.Height * ratio);
        }
    }
}
