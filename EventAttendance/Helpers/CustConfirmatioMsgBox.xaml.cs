using System.Windows;
using System.Windows.Controls;

namespace EventAttendance
{
    /// <summary>
    /// Asks a Yes/No question. The answer is left in Helper.IsConfirmMsgStatusYes; closing the
    /// window any other way counts as No.
    /// </summary>
    public partial class CustConfirmatioMsgBox : Page
    {
        public DlgViewModel VM { get; set; }

        public CustConfirmatioMsgBox(string message, string title)
        {
            InitializeComponent();
            VM = new DlgViewModel(this);
            txtBlkMessage.Text = message;
            VM.Title = title;
            Helper.IsConfirmMsgStatusYes = false;
        }

        private void btnYes_Click(object sender, RoutedEventArgs e)
        {
            Helper.IsConfirmMsgStatusYes = true;
            (this.Tag as ModalWithPage).PageReturn(true);
        }

        private void btnNo_Click(object sender, RoutedEventArgs e)
        {
            Helper.IsConfirmMsgStatusYes = false;
            (this.Tag as ModalWithPage).PageReturn(false);
        }
    }
}
