/*
 * Shows departments in a grid next to a form for adding or editing one. Selecting a row copies it
 * into the form and sets _departmentId; New clears both the selection and the form. Save requires
 * a non-empty name that no other department uses. It updates when _departmentId is above 0 and
 * inserts otherwise. refreshDepartments then reloads the grid and total and clears the form back
 * to a new department.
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
    /// Interaction logic for DepartmentList.xaml
    /// </summary>
    public partial class DepartmentList : Page, INotifyPropertyChanged
    {
        #region Class Members
        private PageViewModel _ViewModel;
        /// <summary>
        /// Id of the department in the form; 0 while a new department is entered.
        /// </summary>
        private int _departmentId;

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
        public DepartmentList()
        {
            InitializeComponent();
            VM = new PageViewModel(this);
            VM.Title = this.Title;
            refreshDepartments();
        }
        #endregion

        /// <summary>
        /// Clearing the form here puts it back in new-department mode after every save.
        /// </summary>
        private void refreshDepartments()
        {
            dgDepartments.ItemsSource = tblDepartment.getAll();
            txtTotal.Text = "Total departments: " + tblDepartment.count();
            clearForm();
        }

        private void clearForm()
        {
            // Resetting the id to 0 makes the next save an insert.
            _departmentId = 0;
            txtName.Text = "";
            txtDescription.Text = "";
        }

        #region Control Events
        private void dgDepartments_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var dept = dgDepartments.SelectedItem as clsDepartment;
            // A cleared selection, as from btnNew_Click, leaves the form as it is.
            if (dept == null)
                return;
            _departmentId = dept.Id;
            txtName.Text = dept.Name;
            txtDescription.Text = dept.Description;
        }

        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            // The selection is cleared first so that choosing the same row again raises
            // SelectionChanged and refills the form. The handler returns early on the null
            // selection this causes.
            dgDepartments.SelectedItem = null;
            clearForm();
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            string name = txtName.Text.Trim();
            // The name is trimmed, so a name of only spaces is rejected as empty.
            if (string.IsNullOrEmpty(name))
            {
                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Please enter department name."));
                return;
            }
            // The department being edited is left out, so it may keep its own name.
            if (tblDepartment.IsDepartmentExist(name, _departmentId))
            {
                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Department \"" + name + "\" already exists."));
                return;
            }

            var dept = new clsDepartment { Id = _departmentId, Name = name, Description = txtDescription.Text.Trim() };
            // An id of 0 means the form holds a new department.
            if (_departmentId > 0)
            {
                if (tblDepartment.update(dept))
                    ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.SuccessMsg, "Department Updated Successfully."));
                else
                    ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Some error occurred while Updating Department."));
            }
            else
            {
                // A result above 0 counts as inserted.
                if (tblDepartment.insert(dept) > 0)
                    ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.SuccessMsg, "Department Added Successfully."));
                else
                    ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Some error occurred while Adding Department."));
            }
            // Runs after success and after failure alike, so the form is cleared in both cases.
            refreshDepartments();
        }
        #endregion
    }
}
