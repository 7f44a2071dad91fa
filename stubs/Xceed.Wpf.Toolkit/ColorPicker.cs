// Stand-in for Xceed.Wpf.Toolkit.ColorPicker (Extended WPF Toolkit): a drop-down of WPF's named
// colours, built on WPF's ComboBox. Provides SelectedColor; a colour set from code that is not in
// the list is added to it.
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Only SelectedColor is offered, from a list of WPF's named colours where a colour missing
    /// from it is inserted at the top; the toolkit's ColorPicker has a palette popup and an
    /// advanced mode.
    /// </summary>
    public class ColorPicker : ComboBox
    {
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register("SelectedColor", typeof(Color?), typeof(ColorPicker),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) => ((ColorPicker)d).ShowColor()));

        private readonly ObservableCollection<Color> _colors = new ObservableCollection<Color>();

        public ColorPicker()
        {
            foreach (PropertyInfo p in typeof(Colors).GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                Color c = (Color)p.GetValue(null, null);
                if (!_colors.Contains(c))
                    _colors.Add(c);
            }
            ItemsSource = _colors;
            ItemTemplate = (DataTemplate)XamlReader.Parse(
                "<DataTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'>" +
                "<StackPanel Orientation='Horizontal'>" +
                "<Rectangle Width='14' Height='14' Stroke='Gray' Margin='0,0,4,0'><Rectangle.Fill><SolidColorBrush Color='{Binding}'/></Rectangle.Fill></Rectangle>" +
                "<TextBlock Text='{Binding}'/></StackPanel></DataTemplate>");
            SelectionChanged += (s, e) =>
            {
                if (SelectedItem != null)
                    SelectedColor = (Color)SelectedItem;
            };
        }

        public Color? SelectedColor
        {
            get { return (Color?)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        private void ShowColor()
        {
            Color? c = SelectedColor;
            if (c.HasValue && !_colors.Contains(c.Value))
                _colors.Insert(0, c.Value);
            SelectedItem = c.HasValue ? (object)c.Value : null;
        }
    }
}
