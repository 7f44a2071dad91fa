using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace EventAttendance
{
    /// <summary>
    /// A window that shows one Page modally. The page finds this window in its Tag and closes it
    /// with PageReturn.
    /// </summary>
    public partial class ModalWithPage : Window
    {
        public ModalWithPage(Page page)
        {
            InitializeComponent();
            page.Tag = this;
            Title = page.Title;
            frameModal.Navigate(page);
        }

        /// <summary>
        /// Shows the page in a new modal window owned by the active window, and returns the value
        /// the page passed to PageReturn (null when the window was closed otherwise).
        /// </summary>
        public static bool? ShowModalWithPage(Page page)
        {
            ModalWithPage dlg = new ModalWithPage(page);
            dlg.Owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w != dlg);
            // Without an owner (PasswordSetup and Login at start) the taskbar is the way back to it.
            dlg.ShowInTaskbar = dlg.Owner == null;
            return dlg.ShowDialog();
        }

        private bool _isClosed;

        protected override void OnClosed(EventArgs e)
        {
            _isClosed = true;
            base.OnClosed(e);
        }

        /// <summary>
        /// Closes the window with the given result; does nothing once it is closed (an auto-closing
        /// CustomMessageBox may call it after the user has closed it).
        /// </summary>
        public void PageReturn(bool result)
        {
            if (!_isClosed)
                DialogResult = result;
        }
    }

    public static class ModalWithPageExtension
    {
        public static bool? ShowModalWithPage(this Page page)
        {
            return ModalWithPage.ShowModalWithPage(page);
        }
    }
}
