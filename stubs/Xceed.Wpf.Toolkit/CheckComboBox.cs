// Stand-in for Xceed.Wpf.Toolkit.CheckComboBox (Extended WPF Toolkit): a drop-down list with a
// check box per item, built on WPF's ListBox (multiple selection), ToggleButton and Popup.
// Provides ItemsSource, SelectedItems and DisplayMemberPath (from ListBox) and SelectedMemberPath:
// items whose bool property of that name is true are ticked, and ticking writes it back.
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Ticks live in ListBox.SelectedItems: the bool member named by SelectedMemberPath is read
    /// into them when that path or ItemsSource changes and on Loaded, each selection change writes
    /// it back by reflection, and the toggle button shows the selected items' DisplayMemberPath
    /// values joined with a comma and a space. Unlike the toolkit's CheckComboBox, it has no Text,
    /// Delimiter or ValueMemberPath property.
    /// </summary>
    public class CheckComboBox : ListBox
    {
        public static readonly DependencyProperty SelectedMemberPathProperty = DependencyProperty.Register("SelectedMemberPath", typeof(string), typeof(CheckComboBox),
            new PropertyMetadata(null, (d, e) => ((CheckComboBox)d).TickFromMembers()));

        private const string Xmlns = "xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'";
        private ToggleButton _button;

        public CheckComboBox()
        {
            SelectionMode = SelectionMode.Multiple;
            Template = (ControlTemplate)XamlReader.Parse(
                "<ControlTemplate " + Xmlns + " TargetType='ListBox'><Grid>" +
                "<ToggleButton x:Name='PART_Button' HorizontalContentAlignment='Left' Padding='4,2' MinHeight='22'/>" +
                "<Popup x:Name='PART_Popup' IsOpen='{Binding IsChecked, ElementName=PART_Button, Mode=TwoWay}' StaysOpen='False' Placement='Bottom'>" +
                "<Border Background='White' BorderBrush='Gray' BorderThickness='1' MinWidth='{Binding ActualWidth, ElementName=PART_Button}'>" +
                "<ScrollViewer MaxHeight='240' VerticalScrollBarVisibility='Auto'><ItemsPresenter/></ScrollViewer></Border></Popup></Grid>" +
                "<ControlTemplate.Triggers><Trigger SourceName='PART_Popup' Property='IsOpen' Value='True'>" +
                "<Setter TargetName='PART_Button' Property='IsHitTestVisible' Value='False'/></Trigger></ControlTemplate.Triggers></ControlTemplate>");
            ItemContainerStyle = (Style)XamlReader.Parse(
                "<Style " + Xmlns + " TargetType='ListBoxItem'><Setter Property='Template'><Setter.Value><ControlTemplate TargetType='ListBoxItem'>" +
                "<CheckBox Margin='4,2' IsChecked='{Binding IsSelected, RelativeSource={RelativeSource TemplatedParent}, Mode=TwoWay}'><ContentPresenter/></CheckBox>" +
                "</ControlTemplate></Setter.Value></Setter></Style>");
            // Callers may set the bool members after ItemsSource, so they are read again on load.
            Loaded += (s, e) => TickFromMembers();
        }

        public string SelectedMemberPath
        {
            get { return (string)GetValue(SelectedMemberPathProperty); }
            set { SetValue(SelectedMemberPathProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _button = GetTemplateChild("PART_Button") as ToggleButton;
            ShowText();
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            TickFromMembers();
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);
            foreach (object item in e.AddedItems)
                SetMember(item, true);
            foreach (object item in e.RemovedItems)
                SetMember(item, false);
            ShowText();
        }

        private void TickFromMembers()
        {
            if (string.IsNullOrEmpty(SelectedMemberPath))
                return;
            foreach (object item in Items)
            {
                PropertyInfo p = item.GetType().GetProperty(SelectedMemberPath);
                if (p != null && true.Equals(p.GetValue(item, null)) && !SelectedItems.Contains(item))
                    SelectedItems.Add(item);
            }
        }

        private void SetMember(object item, bool value)
        {
            PropertyInfo p = string.IsNullOrEmpty(SelectedMemberPath) || item == null ? null : item.GetType().GetProperty(SelectedMemberPath);
            if (p != null && p.PropertyType == typeof(bool) && p.CanWrite)
                p.SetValue(item, value, null);
        }

        private void ShowText()
        {
            if (_button != null)
                _button.Content = string.Join(", ", SelectedItems.Cast<object>().Select(DisplayText));
        }

        private string DisplayText(object item)
        {
            PropertyInfo p = string.IsNullOrEmpty(DisplayMemberPath) || item == null ? null : item.GetType().GetProperty(DisplayMemberPath);
            object value = p != null ? p.GetValue(item, null) : item;
            return value == null ? "" : value.ToString();
        }
    }
}
