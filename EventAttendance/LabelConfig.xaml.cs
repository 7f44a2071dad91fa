/*
 * Edits one text label on a badge designer. The constructor reads text, size, colour, font and
 * alignment from the TextBlock, and the centring and auto-size flags from the clsElement. Save
 * writes the form back to both the TextBlock and the clsElement. Save and Delete both close the
 * hosting ModalWithPage with true, so _isDeleted is what tells them apart.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using RenriNor.Enums;
using RenriNor.Model;
using System.ComponentModel;

namespace EventAttendance {

    public partial class LabelConfig : Page, INotifyPropertyChanged {
        public TextBlock _label { get; set; }
        public clsElement _element { get; set; }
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
        public LabelConfig(TextBlock label, clsElement element) {
            InitializeComponent();
            VM = new DlgViewModel(this);
            _isDeleted = false;
            _label = label;
            _element = element;

            tbLblText.Text = _label.Text;

            cbAutoSize.IsChecked = _element.autoSize;
            tbWidth.Text = _label.ActualWidth.ToString("#.00");
            tbHeight.Text = _label.ActualHeight.ToString("#.00");

            // The label's Foreground must be a SolidColorBrush here for its colour to be read into
            // the picker.
            cpLblForeground.SelectedColor = (_label.Foreground as SolidColorBrush).Color;

            iupSize.Value = (int)_label.FontSize;
            cbFont.SelectedItem = _label.FontFamily;
            // Style index 0 is normal, 1 bold and 2 italic. Bold wins when a label is both bold
            // and italic, since the combo holds only one style.
            cbFontStyle.SelectedIndex = 0;
            if (_label.FontWeight == FontWeights.Bold)
                cbFontStyle.SelectedIndex = 1;
            else if (_label.FontStyle == FontStyles.Italic)
                cbFontStyle.SelectedIndex = 2;

            // Any other alignment, such as Justify, leaves the combo at whatever index it already
            // has.
            if (_label.TextAlignment == TextAlignment.Left)
                cbTextAlignment.SelectedIndex = 0;
            else if (_label.TextAlignment == TextAlignment.Center)
                cbTextAlignment.SelectedIndex = 1;
            else if(_label.TextAlignment == TextAlignment.Right)
                cbTextAlignment.SelectedIndex = 2;

            cbHCenter.IsChecked = _element.isHCenter;
            cbVCenter.IsChecked = _element.isVCenter;
        }
        private void btnLblSave_Click(object sender, System.Windows.RoutedEventArgs e) {
            // Without auto size, empty or non-numeric sizes are refused before anything is saved.
            double width = 0, height = 0;
            // With auto size checked, short-circuiting skips both TryParse calls, so width and
            // height stay 0 and go unused.
            if (!cbAutoSize.IsChecked.Value && (!double.TryParse(tbWidth.Text, out width) || !double.TryParse(tbHeight.Text, out height))) {
                ModalWithPage.ShowModalWithPage(new Pages.CustomMessageBox((int)enumMessageType.ErrorMsg, "Width and height must be numbers."));
                return;
            }
            _label.Text = tbLblText.Text;
            _element.content = tbLblText.Text;

            _element.autoSize = cbAutoSize.IsChecked.Value;
            // NaN lets the TextBlock size itself to its content; otherwise the typed numbers fix
            // its size.
            _label.Width = _element.autoSize ? double.NaN : width;
            _label.Height = _element.autoSize ? double.NaN : height;

            _label.Foreground = new SolidColorBrush(cpLblForeground.SelectedColor.HasValue ? cpLblForeground.SelectedColor.Value : Colors.Black);

            _label.FontFamily = cbFont.SelectedItem as FontFamily;
            _label.FontSize = iupSize.Value.Value;

            // Reset first so an earlier bold or italic does not survive a change of style; index 0
            // then leaves the label plain.
            _label.FontWeight = FontWeights.Normal;
            _label.FontStyle = FontStyles.Normal;
            switch (cbFontStyle.SelectedIndex) {
                case 1: _label.FontWeight = FontWeights.Bold; break;
                case 2: _label.FontStyle = FontStyles.Italic; break;
            }

            // With no item selected (index -1), the alignment is left as it was.
            switch (cbTextAlignment.SelectedIndex) {
                case 0: _label.TextAlignment = TextAlignment.Left; break;
                case 1: _label.TextAlignment = TextAlignment.Center; break;
                case 2: _label.TextAlignment = TextAlignment.Right; break;
            }

            _element.isHCenter = cbHCenter.IsChecked.Value;
            _element.isVCenter = cbVCenter.IsChecked.Value;

            (this.Tag as ModalWithPage).PageReturn(true);
        }
        /// <summary>
        /// Changes neither the label nor the element; it only sets the flag and closes.
        /// </summary>
        private void btnDeleteControl_Click(object sender, System.Windows.RoutedEventArgs e) {
            _isDeleted = true;
            (this.Tag as ModalWithPage).PageReturn(true);
        }
    }
}
