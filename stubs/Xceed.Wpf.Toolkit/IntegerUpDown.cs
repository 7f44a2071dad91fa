// Stand-in for Xceed.Wpf.Toolkit.IntegerUpDown (Extended WPF Toolkit): a whole-number box with
// up and down buttons, built on WPF's TextBox and RepeatButton. Provides Value and Minimum.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// Only Value and Minimum exist, values below Minimum are raised to it, and each step is one,
    /// starting from the larger of 0 and Minimum when Value is null; the toolkit's IntegerUpDown
    /// also has Maximum, Increment and FormatString.
    /// </summary>
    public class IntegerUpDown : UserControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(int?), typeof(IntegerUpDown),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                (d, e) => ((IntegerUpDown)d).ShowValue(), (d, v) => ((IntegerUpDown)d).CoerceToMinimum((int?)v)));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(int), typeof(IntegerUpDown),
            new PropertyMetadata(int.MinValue, (d, e) => d.CoerceValue(ValueProperty)));

        private readonly TextBox _text = new TextBox { VerticalContentAlignment = VerticalAlignment.Center };

        public IntegerUpDown()
        {
            RepeatButton up = new RepeatButton { Content = "\u25B2", FontSize = 7, Padding = new Thickness(3, 0, 3, 0) };
            RepeatButton down = new RepeatButton { Content = "\u25BC", FontSize = 7, Padding = new Thickness(3, 0, 3, 0) };
            up.Click += (s, e) => Step(1);
            down.Click += (s, e) => Step(-1);
            UniformGrid buttons = new UniformGrid { Rows = 2, Columns = 1 };
            buttons.Children.Add(up);
            buttons.Children.Add(down);
            DockPanel.SetDock(buttons, Dock.Right);
            DockPanel panel = new DockPanel();
            panel.Children.Add(buttons);
            panel.Children.Add(_text);
            Content = panel;

            _text.TextChanged += (s, e) => ReadText();
            _text.LostFocus += (s, e) => ShowValue();
            _text.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Up) { Step(1); e.Handled = true; }
                else if (e.Key == Key.Down) { Step(-1); e.Handled = true; }
            };
        }

        public int? Value
        {
            get { return (int?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int Minimum
        {
            get { return (int)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        private object CoerceToMinimum(int? value)
        {
            return value.HasValue && value.Value < Minimum ? Minimum : value;
        }

        private void Step(int by)
        {
            Value = (Value ?? Math.Max(0, Minimum)) + by;
            ShowValue();
        }

        private void ReadText()
        {
            int n;
            if (int.TryParse(_text.Text, out n))
                Value = n;
            else if (_text.Text.Trim().Length == 0)
                Value = null;
        }

        // Leaves the text alone while it already reads as Value, so typing is not disturbed.
        private void ShowValue()
        {
            int n;
            if (!(int.TryParse(_text.Text, out n) && n == Value))
                _text.Text = Value.HasValue ? Value.Value.ToString() : "";
        }
    }
}
