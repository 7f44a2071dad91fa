/*
 * A page that lists saved badges from csGlobal.getBadgeList in the dbBadges grid and opens modal
 * pages to print, edit, create or delete them. Print, edit and delete act on the grid's selected
 * item, cast to clsBadge. After edit, new, or a confirmed delete, refreshBadges reads the list
 * again so the grid matches what is stored.
 */
using EventAttendance.Pages;
using RenriNor.Model;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace EventAttendance
{
    /// <summary>
    /// Interaction logic for BadgesWindow.xaml
    /// </summary>
    public partial class BadgesWindow : Page, INotifyPropertyChanged
    {
        #region Property & Event
        private PageViewModel _ViewModel;
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Setting VM raises PropertyChanged, so bindings to VM pick up a replacement view model.
        /// </summary>
        public PageViewModel VM
        {
            get { return _ViewModel; }
            set
            {
                _ViewModel = value;
                OnPropertyChanged("VM");
            }
        }
        #endregion
        public BadgesWindow()
        {
            InitializeComponent();
            VM = new PageViewModel(this);
            // Runs after InitializeComponent, so the view model gets whatever Title the XAML set.
            VM.Title = this.Title;
            refreshBadges();
        }
        /// <summary>
        /// Rebinds the grid to a fresh list and shows the empty-state label instead of the grid
        /// when that list has no rows.
        /// </summary>
        private void refreshBadges()
        {
            dbBadges.ItemsSource = csGlobal.getBadgeList();
            lblNoBadge.Visibility = dbBadges.Items.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
            dbBadges.Visibility = dbBadges.Items.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
        }
        private void Print_Click(object sender, RoutedEventArgs e)
        {
            var printDlg = new PringDlg((clsBadge)dbBadges.SelectedItem);
            ModalWithPage.ShowModalWithPage(printDlg);
        }
        private void Edit_Click(object sender, RoutedEventArgs e)
        {
            var designer = new DesignerControl((clsBadge)dbBadges.SelectedItem);
            ModalWithPage.ShowModalWithPage(designer);
            // Reloads after the designer call so that a saved badge change appears in the grid.
            refreshBadges();
        }
        private void New_Click(object sender, RoutedEventArgs e)
        {
            DesignerControl designer = new DesignerControl();
            ModalWithPage.ShowModalWithPage(designer);
            refreshBadges();
        }
        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            var item = (clsBadge)dbBadges.SelectedItem;

            var msg = "Do you want to delete \"" + item.name + "\" permanently?";
            ModalWithPage.ShowModalWithPage(new CustConfirmatioMsgBox(msg, ""));
            // Deletion goes ahead only when the shared confirmation flag reads yes; any other
            // answer leaves the badge untouched.
            if (Helper.IsConfirmMsgStatusYes)
            {
                // Removes the badge's folder and everything inside it, since the final true makes
                // the delete recursive.
                Directory.Delete(csGlobal.CombineWithBadgeFolder(item.name), true);
                refreshBadges();
            }
        }

        private void btnExit_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
