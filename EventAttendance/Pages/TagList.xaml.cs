/*
 * Lists tags in a grid and edits them in a form beside it: selecting a row copies that tag into
 * the form, Save inserts a new tag or updates the selected one, and Deactivate marks the selected
 * tag inactive. The field _tagId decides between insert and update, and clearForm resets it to 0.
 * Every save or deactivation that reaches the database ends in refreshTags, which reloads the grid
 * and the total and then clears the form. VM raises change notification so that bindings see the
 * view model the constructor creates.
 */
using RenriNor.EventAttendanceDB;
using RenriNor.Enums;
using RenriNor.Model;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace EventAttendance.Pages
{
    /// <summary>
    /// Interaction logic for TagList.xaml
    /// </summary>
    public partial class TagList : Page, INotifyPropertyChanged
    {
        #region Class Members
        private PageViewModel _ViewModel;
        /// <summary>
        /// Id of the tag in the form; 0 while a new tag is entered.
        /// </summary>
        private int _tagId;

        /// <summary>
        /// The setter raises PropertyChanged, so any binding to VM is refreshed when the
        /// constructor assigns it after InitializeComponent.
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

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Constructor
        public TagList()
        {
            InitializeComponent();
            VM = new PageViewModel(this);
            // Title is read after InitializeComponent, so a title set in the markup is the one
            // that gets copied.
            VM.Title = this.Title;
            refreshTags();
        }
        #endregion

        private void refreshTags()
        {
            dgTags.ItemsSource = tblTag.get();
            txtTotal.Text = "Total tags: " + tblTag.count();
            // Replacing ItemsSource drops the selection, and SelectionChanged then returns early
            // on the null item. The form is cleared here so that _tagId does not keep pointing at
            // the tag that was being edited.
            clearForm();
        }

        private void clearForm()
        {
            _tagId = 0;
            txtName.Text = "";
            txtDescription.Text = "";
            chkActive.IsChecked = true;
            // Deactivate stays disabled until an active tag is selected in the grid.
            btnDeactivate.IsEnabled = false;
        }

        #region Control Events
        private void dgTags_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tag = dgTags.SelectedItem as clsTag;
            // A null item comes from a cleared selection (New, or a reloaded grid), and the form
            // is then left to clearForm.
            if (tag == null)
                return;
            _tagId = tag.Id;
            txtName.Text = tag.Name;
            txtDescription.Text = tag.Description;
            // Active is an integer flag in which only 1 means active. Any other value shows as
            // unchecked and disables Deactivate.
            chkActive.IsChecked = tag.Active == 1;
            btnDeactivate.IsEnabled = tag.Active == 1;
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            // Without this, the grid would still highlight the old tag while the form holds a new
            // one.
            dgTags.SelectedItem = null;
            clearForm();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // The name is trimmed before both checks and before it is stored, so "  " is rejected
            // and " Sports " is checked and saved as "Sports".
            string name = txtName.Text.Trim();
            if (string.IsNullOrEmpty(name))
            {
                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Please enter tag name."));
                return;
            }
            // Only active tags count as duplicates, and the tag being edited is left out.
            if (tblTag.IsTagExist(name, _tagId))
            {
                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Tag \"" + name + "\" already exists."));
                return;
            }

            // A false or null IsChecked both store 0.
            var tag = new clsTag { Id = _tagId, Name = name, Description = txtDescription.Text.Trim(), Active = chkActive.IsChecked == true ? 1 : 0 };
            // A value above 0 only comes from a selected grid row. The 0 set by clearForm means
            // insert.
            if (_tagId > 0)
            {
                if (tblTag.update(tag))
                    ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.SuccessMsg, "Tag Updated Successfully."));
                else
                    ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Some error occurred while Updating Tag."));
            }
            else
            {
                if (tblTag.insert(tag) > 0)
                    ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.SuccessMsg, "Tag Added Successfully."));
                else
                    ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Some error occurred while Adding Tag."));
            }
            // This runs after either outcome, so a failed save also clears what was typed in the
            // form.
            refreshTags();
        }

        private void btnDeactivate_Click(object sender, RoutedEventArgs e)
        {
            var tag = dgTags.SelectedItem as clsTag;
            if (tag == null)
                return;
            // Only Active changes on the grid's object, so edits typed in the form but not saved
            // are not written, and the reload below discards them.
            tag.Active = 0;
            if (tblTag.update(tag))
                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.SuccessMsg, "Tag Deactivated Successfully."));
            else
                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Some error occurred while Updating Tag."));
            refreshTags();
        }
        #endregion
    }
}
