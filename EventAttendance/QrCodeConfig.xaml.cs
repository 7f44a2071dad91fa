/*
 * Edits a QR code element in the badge designer: the constructor copies the element's content, the
 * image's rendered height and the centering flags into the controls. Save checks the typed size,
 * makes the image square at that size, and writes the content, centering and size back to the
 * element. Delete only raises _isDeleted. Both buttons return true to the ModalWithPage held in
 * Tag, so whoever opened the page must read _isDeleted to tell them apart.
 */
using System.Windows;
using System.Windows.Controls;
using RenriNor.Enums;
using RenriNor.Model;
using System.ComponentModel;
using System.Windows.Input;

namespace EventAttendance {
    public partial class QrCodeConfig : Page, INotifyPropertyChanged {
        public Image _img { get; set; }
        public clsElement _element { get; set; }
        /// <summary>
        /// Starts false and is set only by Delete, which leaves the image and the element
        /// unchanged.
        /// </summary>
        public bool _isDeleted { get; set; }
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
        /// <summary>
        /// The code is square, so the one size box starts from the rendered height.
        /// </summary>
        public QrCodeConfig(Image img, clsElement element) {
            InitializeComponent();
            VM = new DlgViewModel(this);

            _img = img;
            _element = element;

            tbContent.Text = element.content;
            tbSize.Text = img.ActualHeight.ToString("#.00");
            cbHCenter.IsChecked = element.isHCenter;
            cbVCenter.IsChecked = element.isVCenter;
        }
        private void btnLblSave_Click(object sender, System.Windows.RoutedEventArgs e) {
            // One value sets both sides, keeping the code square. For example, "120" gives
            // 120x120. Empty or non-numeric text is refused before anything is saved.
            double size;
            if (!double.TryParse(tbSize.Text, out size)) {
                ModalWithPage.ShowModalWithPage(new Pages.CustomMessageBox((int)enumMessageType.ErrorMsg, "Size must be a number."));
                return;
            }
            _img.Height = _img.Width = size;
            _element.content = tbContent.Text;
            _element.isHCenter = cbHCenter.IsChecked.Value;
            _element.isVCenter = cbVCenter.IsChecked.Value;
            // Copied from _img.Height after it was set to the parsed size, so both stored sides
            // match the typed value; for example, "120" stores 120 and 120.
            _element.width = _element.height = _img.Height; // Default to height. 
            (this.Tag as ModalWithPage).PageReturn(true);
        }
        private void btnDeleteControl_Click(object sender, System.Windows.RoutedEventArgs e) {
            _isDeleted = true;
            (this.Tag as ModalWithPage).PageReturn(true);
        }
    }
}
