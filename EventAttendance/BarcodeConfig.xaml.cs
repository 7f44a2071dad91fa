/*
 * A dialog page for editing one barcode element of a badge design. It shows the element's content,
 * the image's rendered height and the vertical-centering flag. On save it writes these straight
 * back to the image and element it was given, then closes through the ModalWithPage stored in Tag.
 * Delete only sets _isDeleted and closes; whoever reads that flag must remove the control.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using RenriNor.Enums;
using RenriNor.Model;

namespace EventAttendance
{
    /// <summary>
    /// Interaction logic for BarcodeConfig.xaml
    /// </summary>
    public partial class BarcodeConfig : Page, INotifyPropertyChanged
    {
        private DlgViewModel _ViewModel;
        public DlgViewModel VM
        {
            get { return _ViewModel; }
            set
            {
                _ViewModel = value;
                OnPropertyChanged("VM");
            }
        }
        #region Prooperty & Events
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Holds the caller's own Image and element objects, so saving changes them in place rather
        /// than returning copies.
        /// </summary>
        public System.Windows.Controls.Image _img
        {
            set;
            get;
        }
        public clsElement _element
        {
            set;
            get;
        }

        public bool _isDeleted
        {
            set;
            get;
        }

        #endregion

        public BarcodeConfig(System.Windows.Controls.Image img, clsElement element)
        {
            InitializeComponent();
            VM = new DlgViewModel(this);
            _img = img;
            _element = element;
            tbContent.Text = element.content;
            // The "#.00" format gives two decimals and drops a zero integer part, so 120 shows as
            // "120.00" and 0.5 as ".50". Both parse again on save.
            tbHeight.Text = img.ActualHeight.ToString("#.00");
            cbVCenter.IsChecked = element.isVCenter;
        }

        private void btnLblSave_Click(object sender, RoutedEventArgs e)
        {
            // Checked first, so empty or non-numeric text is refused before the element is changed.
            double height;
            if (!Double.TryParse(tbHeight.Text, out height))
            {
                ModalWithPage.ShowModalWithPage(new Pages.CustomMessageBox((int)enumMessageType.ErrorMsg, "Height must be a number."));
                return;
            }
            _img.Height = height;
            _element.content = tbContent.Text;
            // IsChecked is nullable, so .Value relies on the checkbox never being in its
            // indeterminate state.
            _element.isVCenter = cbVCenter.IsChecked.Value;

            (this.Tag as ModalWithPage).PageReturn(true);
        }

        private void btnDeleteControl_Click(object sender, RoutedEventArgs e)
        {
            // The flag is set before closing, so it is already true when the dialog returns.
            _isDeleted = true;
            (this.Tag as ModalWithPage).PageReturn(true);

        }
    }
}
