using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using EventAttendance.HelperClasses;
using EventAttendance.Pages;
using RenriNor.Enums;
using RenriNor.Model;
using static RenriNor.Model.BadgeUtils;

namespace EventAttendance
{
    /// <summary>
    /// Interaction logic for DesignerControl.xaml: the badge designer. Every child of the badge
    /// canvas is a ContentControl whose Tag is its clsElement; a label holds a TextBlock, an
    /// image, barcode or QR code holds an Image. csGlobal.saveBadge writes the canvas to
    /// badge.xaml and PrintHelper reads it back.
    /// </summary>
    public partial class DesignerControl : Page, INotifyPropertyChanged
    {
        #region Property & Events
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
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        private clsBadge _badge;
        // Name of the badge being edited, null for a new badge.
        private string _oldName;
        private Canvas _canvas;
        private Control _dragged;
        private Point _dragStart;
        #endregion

        /// <summary>
        /// New badge: asks for a name and a badge type, the canvas takes the type's size.
        /// </summary>
        public DesignerControl()
        {
            InitializeComponent();
            VM = new DlgViewModel(this);
            _badge = new clsBadge();
            setCanvas(new Canvas() { Background = Brushes.White, ClipToBounds = true });
            cmbBadgeType.ItemsSource = Enum.GetValues(typeof(enumBadgeType)).Cast<enumBadgeType>().ToDictionary(t => t, t => t.GetDescription());
            cmbBadgeType.SelectedIndex = 0;
        }

        /// <summary>
        /// Edits a copy of the badge; its saved badge.xaml is loaded as PrintHelper reads it, and
        /// images, barcodes and QR codes get their pictures back.
        /// </summary>
        public DesignerControl(clsBadge badge)
        {
            InitializeComponent();
            VM = new DlgViewModel(this);
            _badge = (clsBadge)badge.Clone();
            _oldName = badge.name;
            tbBadgeName.Text = badge.name;
            cmbBadgeType.ItemsSource = Enum.GetValues(typeof(enumBadgeType)).Cast<enumBadgeType>().ToDictionary(t => t, t => t.GetDescription());
            cmbBadgeType.SelectedValue = badge.type;
            // The canvas keeps the size it was saved with.
            cmbBadgeType.IsEnabled = false;

            using (FileStream stream = File.OpenRead(csGlobal.CombineWithBadgeFolder(badge.name, "badge.xaml")))
                setCanvas((Canvas)XamlReader.Load(stream));

            foreach (ContentControl ctrl in _canvas.Children)
            {
                var element = (clsElement)ctrl.Tag;
                if (element.type == (int)enumElement.IMAGE)
                {
                    // OnLoad reads the file now and leaves it unlocked, so saving can overwrite it.
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    bitmapImage.UriSource = new Uri(csGlobal.CombineWithBadgeFolder(badge.name, element.imageName));
                    bitmapImage.EndInit();
                    ((Image)ctrl.Content).Source = bitmapImage;
                }
                else if (element.type != (int)enumElement.LABEL)
                    renderCode(ctrl);
            }
        }

        private void setCanvas(Canvas canvas)
        {
            _canvas = canvas;
            _canvas.MouseLeftButtonDown += canvas_MouseLeftButtonDown;
            _canvas.MouseMove += canvas_MouseMove;
            _canvas.MouseLeftButtonUp += canvas_MouseLeftButtonUp;
            bdrBadge.Child = _canvas;
        }

        private void cmbBadgeType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_canvas == null || cmbBadgeType.SelectedValue == null)
                return;
            clsBadgeDetail details = getBadgeTypeDetails((enumBadgeType)cmbBadgeType.SelectedValue);
            _canvas.Width = PixelUnitFactor.CmToPx(details.badgeWidth);
            _canvas.Height = PixelUnitFactor.CmToPx(details.badgeHeight);
            foreach (ContentControl ctrl in _canvas.Children)
                applyCentering(ctrl);
        }

        #region Add elements
        private void btnAddLabel_Click(object sender, RoutedEventArgs e)
        {
            var label = new TextBlock() { Text = "$FirstName $LastName", FontSize = 16, Foreground = new SolidColorBrush(Colors.Black) };
            addElement(label, new clsElement() { type = (int)enumElement.LABEL, content = label.Text, autoSize = true });
        }

        private void btnAddImage_Click(object sender, RoutedEventArgs e)
        {
            // The image page fits a picture into the designer size.
            addElement(new Image(), new clsElement() { type = (int)enumElement.IMAGE, designerWidth = _canvas.Width, designerHeight = _canvas.Height });
        }

        private void btnAddBarcode_Click(object sender, RoutedEventArgs e)
        {
            addElement(new Image() { Height = 50 }, new clsElement() { type = (int)enumElement.BARCODE, content = "$BadgeID", height = 50 });
        }

        private void btnAddQrCode_Click(object sender, RoutedEventArgs e)
        {
            addElement(new Image() { Height = 100, Width = 100 }, new clsElement() { type = (int)enumElement.QRCODE, content = "$BadgeID", height = 100, width = 100 });
        }

        /// <summary>
        /// Puts the new element at the top left corner and opens its settings page at once.
        /// </summary>
        private void addElement(FrameworkElement content, clsElement element)
        {
            var ctrl = new ContentControl() { Content = content, Tag = element };
            Canvas.SetLeft(ctrl, 0);
            Canvas.SetTop(ctrl, 0);
            _canvas.Children.Add(ctrl);
            if (element.type == (int)enumElement.BARCODE || element.type == (int)enumElement.QRCODE)
                renderCode(ctrl);
            configure(ctrl);
        }
        #endregion

        #region Configure elements
        /// <summary>
        /// Opens the settings page of the element's kind; a deleted element, or an image left
        /// without a picture, is taken off the canvas.
        /// </summary>
        private void configure(ContentControl ctrl)
        {
            // The settings pages read the rendered sizes.
            _canvas.UpdateLayout();
            var element = (clsElement)ctrl.Tag;
            bool isDeleted;
            switch ((enumElement)element.type)
            {
                case enumElement.LABEL:
                    var labelConfig = new LabelConfig((TextBlock)ctrl.Content, element);
                    ModalWithPage.ShowModalWithPage(labelConfig);
                    isDeleted = labelConfig._isDeleted;
                    break;
                case enumElement.IMAGE:
                    var imageConfig = new ImageConfig((Image)ctrl.Content, element);
                    ModalWithPage.ShowModalWithPage(imageConfig);
                    isDeleted = imageConfig._isDeleted || ((Image)ctrl.Content).Source == null;
                    break;
                case enumElement.BARCODE:
                    var barcodeConfig = new BarcodeConfig((Image)ctrl.Content, element);
                    ModalWithPage.ShowModalWithPage(barcodeConfig);
                    isDeleted = barcodeConfig._isDeleted;
                    // PrintHelper draws the barcode at the element's height.
                    element.height = ((Image)ctrl.Content).Height;
                    break;
                default:
                    var qrCodeConfig = new QrCodeConfig((Image)ctrl.Content, element);
                    ModalWithPage.ShowModalWithPage(qrCodeConfig);
                    isDeleted = qrCodeConfig._isDeleted;
                    break;
            }

            if (isDeleted)
            {
                _canvas.Children.Remove(ctrl);
                return;
            }
            if (element.type == (int)enumElement.BARCODE || element.type == (int)enumElement.QRCODE)
                renderCode(ctrl);
            applyCentering(ctrl);
        }

        /// <summary>
        /// A centred element spans the badge and centres its content inside, so it stays centred
        /// when PrintHelper fills in longer text or a wider barcode.
        /// </summary>
        private void applyCentering(ContentControl ctrl)
        {
            var element = (clsElement)ctrl.Tag;
            var content = (FrameworkElement)ctrl.Content;
            ctrl.Width = element.isHCenter ? _canvas.Width : double.NaN;
            content.HorizontalAlignment = element.isHCenter ? HorizontalAlignment.Center : HorizontalAlignment.Left;
            if (element.isHCenter)
                Canvas.SetLeft(ctrl, 0);
            ctrl.Height = element.isVCenter ? _canvas.Height : double.NaN;
            content.VerticalAlignment = element.isVCenter ? VerticalAlignment.Center : VerticalAlignment.Top;
            if (element.isVCenter)
                Canvas.SetTop(ctrl, 0);
        }

        /// <summary>
        /// Draws the barcode (CODE_39) or QR code of the element's content at the image's height,
        /// with the options PrintHelper prints it with (upper case, no margin, no text).
        /// </summary>
        private void renderCode(ContentControl ctrl)
        {
            var element = (clsElement)ctrl.Tag;
            var image = (Image)ctrl.Content;
            var writer = new ZXing.Presentation.BarcodeWriter()
            {
                Format = element.type == (int)enumElement.BARCODE ? ZXing.BarcodeFormat.CODE_39 : ZXing.BarcodeFormat.QR_CODE,
                Options = new ZXing.Common.EncodingOptions() { Height = (int)image.Height, Width = (int)image.Height, Margin = 0, PureBarcode = true }
            };
            try
            {
                image.Source = writer.Write((element.content ?? string.Empty).ToUpper());
            }
            catch (Exception ex)
            {
                image.Source = null;
                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, ex.Message));
            }
        }
        #endregion

        #region Move elements
        private Control childAt(object source)
        {
            DependencyObject d = source as DependencyObject;
            while (d != null && !(d is Control && _canvas.Children.Contains((Control)d)))
                d = d is Visual ? VisualTreeHelper.GetParent(d) : LogicalTreeHelper.GetParent(d);
            return d as Control;
        }

        private static double position(double value)
        {
            return double.IsNaN(value) ? 0 : value;
        }

        private void canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var ctrl = childAt(e.OriginalSource);
            if (ctrl == null)
                return;
            e.Handled = true;
            if (e.ClickCount == 2)
            {
                configure((ContentControl)ctrl);
                return;
            }
            _dragged = ctrl;
            _dragStart = e.GetPosition(_canvas);
            _canvas.CaptureMouse();
        }

        private void canvas_MouseMove(object sender, MouseEventArgs e)
        {
            if (_dragged == null)
                return;
            var element = (clsElement)_dragged.Tag;
            Point point = e.GetPosition(_canvas);
            // A centred direction stays fixed.
            if (!element.isHCenter)
                Canvas.SetLeft(_dragged, position(Canvas.GetLeft(_dragged)) + point.X - _dragStart.X);
            if (!element.isVCenter)
                Canvas.SetTop(_dragged, position(Canvas.GetTop(_dragged)) + point.Y - _dragStart.Y);
            _dragStart = point;
        }

        private void canvas_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _dragged = null;
            _canvas.ReleaseMouseCapture();
        }
        #endregion

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            string name = tbBadgeName.Text.Trim();
            bool isRenamed = !string.Equals(name, _oldName, StringComparison.OrdinalIgnoreCase);
            if (name.Length == 0)
            {
                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Please enter a badge name."));
                return;
            }
            if (isRenamed && csGlobal.badgeWithSameNameExists(name))
            {
                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "A badge with the name \"" + name + "\" already exists."));
                return;
            }

            _badge.name = name;
            _badge.type = (enumBadgeType)cmbBadgeType.SelectedValue;
            _badge.lastModified = DateTime.Now;

            // Rendered codes cannot be written as XAML; PrintHelper draws them again from the
            // element's content.
            foreach (ContentControl ctrl in _canvas.Children)
                if (((clsElement)ctrl.Tag).type == (int)enumElement.BARCODE || ((clsElement)ctrl.Tag).type == (int)enumElement.QRCODE)
                    ((Image)ctrl.Content).Source = null;

            if (csGlobal.saveBadge(_canvas, _badge))
            {
                if (_oldName != null && isRenamed)
                    Directory.Delete(csGlobal.CombineWithBadgeFolder(_oldName), true);
                (this.Tag as ModalWithPage).PageReturn(true);
            }
            else
            {
                foreach (ContentControl ctrl in _canvas.Children)
                    if (((clsElement)ctrl.Tag).type == (int)enumElement.BARCODE || ((clsElement)ctrl.Tag).type == (int)enumElement.QRCODE)
                        renderCode(ctrl);
                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "The badge could not be saved."));
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            (this.Tag as ModalWithPage).PageReturn(false);
        }
    }
}
