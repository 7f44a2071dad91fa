// Stand-in for Xceed.Wpf.Toolkit.BusyIndicator (Extended WPF Toolkit): shows its content, and
// while IsBusy is true covers it with a "Please wait..." box that blocks input. Built on WPF's
// ContentControl.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Offers only IsBusy with a fixed message shown at once; the toolkit's BusyIndicator also has
    /// BusyContent and waits its DisplayAfter delay before showing.
    /// </summary>
    public class BusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty = DependencyProperty.Register("IsBusy", typeof(bool), typeof(BusyIndicator), new PropertyMetadata(false));

        public BusyIndicator()
        {
            Template = (ControlTemplate)XamlReader.Parse(
                "<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml' TargetType='ContentControl'>" +
                "<ControlTemplate.Resources><BooleanToVisibilityConverter x:Key='visible'/></ControlTemplate.Resources>" +
                "<Grid><ContentPresenter/>" +
                "<Border Background='#80FFFFFF' Visibility='{Binding IsBusy, RelativeSource={RelativeSource TemplatedParent}, Converter={StaticResource visible}}'>" +
                "<Border Background='White' BorderBrush='Gray' BorderThickness='1' Padding='20,10' HorizontalAlignment='Center' VerticalAlignment='Center'>" +
                "<TextBlock Text='Please wait...'/></Border></Border></Grid></ControlTemplate>");
        }

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }
    }
}
