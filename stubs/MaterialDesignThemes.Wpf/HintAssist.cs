// Stand-in for MaterialDesignThemes.Wpf.HintAssist (Material Design in XAML Toolkit): the attached
// Hint is drawn in grey inside a TextBox or ComboBox (TimePicker too) while it is empty, through
// WPF's adorner layer; on other controls (DatePicker has its own watermark) it becomes the ToolTip.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;

namespace MaterialDesignThemes.Wpf
{
    public static class HintAssist
    {
        public static readonly DependencyProperty HintProperty = DependencyProperty.RegisterAttached("Hint", typeof(object), typeof(HintAssist),
            new PropertyMetadata(null, OnHintChanged));

        private static readonly DependencyProperty HintAdornerProperty = DependencyProperty.RegisterAttached("HintAdorner", typeof(HintAdorner), typeof(HintAssist));

        public static object GetHint(DependencyObject element)
        {
            return element.GetValue(HintProperty);
        }

        public static void SetHint(DependencyObject element, object value)
        {
            element.SetValue(HintProperty, value);
        }

        private static void OnHintChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Control control = d as Control;
            if (control == null)
                return;
            if (!(control is TextBox || control is ComboBox))
            {
                // This stub sets ToolTip on other controls. In the toolkit, the hint is shown by
                // the control's Material Design template, and ToolTip is left unchanged.
                control.ToolTip = e.NewValue;
                return;
            }
            HintAdorner adorner = (HintAdorner)control.GetValue(HintAdornerProperty);
            if (adorner != null)
            {
                adorner.InvalidateVisual();
                return;
            }
            adorner = new HintAdorner(control);
            control.SetValue(HintAdornerProperty, adorner);
            control.AddHandler(TextBoxBase.TextChangedEvent, new RoutedEventHandler((s, a) => adorner.InvalidateVisual()), true);
            control.AddHandler(Selector.SelectionChangedEvent, new RoutedEventHandler((s, a) => adorner.InvalidateVisual()), true);
            control.Loaded += (s, a) => Show(control, adorner);
            if (control.IsLoaded)
                Show(control, adorner);
        }

        // A page shown again may sit under another adorner layer, so the adorner moves with it.
        private static void Show(Control control, HintAdorner adorner)
        {
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(control);
            object parent = VisualTreeHelper.GetParent(adorner);
            if (layer == null || parent == layer)
                return;
            if (parent is AdornerLayer)
                ((AdornerLayer)parent).Remove(adorner);
            layer.Add(adorner);
        }

        private class HintAdorner : Adorner
        {
            public HintAdorner(Control control) : base(control)
            {
                IsHitTestVisible = false;
            }

            protected override void OnRender(DrawingContext drawingContext)
            {
                Control control = (Control)AdornedElement;
                ComboBox combo = control as ComboBox;
                bool empty = combo != null ? combo.SelectedItem == null && string.IsNullOrEmpty(combo.Text) : ((TextBox)control).Text.Length == 0;
                object hint = GetHint(control);
                if (!empty || hint == null)
                    return;
                FormattedText text = new FormattedText(hint.ToString(), CultureInfo.CurrentUICulture, control.FlowDirection,
                    new Typeface(control.FontFamily, control.FontStyle, control.FontWeight, control.FontStretch),
                    control.FontSize, Brushes.Gray, VisualTreeHelper.GetDpi(this).PixelsPerDip);
                drawingContext.DrawText(text, new Point(control.BorderThickness.Left + control.Padding.Left + 3, (control.ActualHeight - text.Height) / 2));
            }
        }
    }
}
