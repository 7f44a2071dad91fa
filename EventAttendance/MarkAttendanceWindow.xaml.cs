/*
 * A window that hosts the MarkAttendance page in a frame and keeps no back history. It also has
 * close, maximize/restore and minimize handlers for the buttons in its own template.
 */
using RenriNor.Model;
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace EventAttendance
{
    /// <summary>
    /// Interaction logic for MarkAttendanceWindow.xaml
    /// </summary>

    public partial class MarkAttendanceWindow : Window
    {
        public MarkAttendanceWindow()
        {
            InitializeComponent();
            frameMainPages.Navigate(new Pages.MarkAttendance());
        }


        /// <summary>
        /// Removing the back entry after each navigation stops the frame's journal from keeping
        /// earlier pages, so there is nothing to go back to.
        /// </summary>
        private void frame_Navigated(object sender, NavigationEventArgs e)
        {
            frameMainPages.NavigationService.RemoveBackEntry();
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            // The cast holds only for buttons inside the window's control template, whose
            // TemplatedParent is the Window itself.
            Window window = (Window)((FrameworkElement)sender).TemplatedParent;
            window.Close();
        }
        private void MaximizeRestoreClick(object sender, RoutedEventArgs e)
        {
            Window window = (Window)((FrameworkElement)sender).TemplatedParent;
            // Toggles between the two states; a maximized window returns to Normal.
            if (window.WindowState == WindowState.Normal) window.WindowState = WindowState.Maximized;
            else window.WindowState = WindowState.Normal;
        }
        private void MinimizeClick(object sender, RoutedEventArgs e)
        {
            Window window = (Window)((FrameworkElement)sender).TemplatedParent;
            window.WindowState = WindowState.Minimized;
        }
    }
}
