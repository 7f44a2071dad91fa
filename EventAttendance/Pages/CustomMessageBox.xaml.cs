/*
 * Shows a message on a WPF page, titled from a message type code or from a given header, and
 * closes by returning false to the hosting ModalWithPage held in the page's Tag. One constructor
 * can also start a four-second timer that closes the box through the same handler as the button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using RenriNor.Enums;

namespace EventAttendance.Pages
{
    /// <summary>
    /// Interaction logic for CustomMessageBox.xaml
    /// </summary>
    public partial class CustomMessageBox : Page, System.ComponentModel.INotifyPropertyChanged
    {
        #region Class Members

        /// <summary>
        /// The warning code comes from eMessageBoxType, while the constructors compare against
        /// enumMessageType.
        /// </summary>
        public static class MessageType { public const int Warning = (int)eMessageBoxType.Warning; }

        private DlgViewModel _ViewModel;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        public DlgViewModel VM
        {
            get
            {
                return _ViewModel;
            }
            set
            {
                _ViewModel = value;
                OnPropertyChanged("VM");
            }
        }

        System.Windows.Threading.DispatcherTimer dispatcherTimer;

        #endregion

        #region Constructor
        public CustomMessageBox(int msgTypeCode, string msgString, bool isAutoClose)
        {
            InitializeComponent();
            VM = new DlgViewModel(this);
            txtBlkMessage.Text = msgString;

            // Success and error codes get their own titles; any other code gets the warning title.
            VM.Title = msgTypeCode == (int)enumMessageType.SuccessMsg ? "Success Message" : (msgTypeCode == (int)enumMessageType.ErrorMsg ? "Error Message" : "Warnnig Message");

            if (isAutoClose)
            {
                dispatcherTimer=new System.Windows.Threading.DispatcherTimer();
                dispatcherTimer.Tick+=new EventHandler(dispatcherTimer_Tick);
                dispatcherTimer.Interval = new TimeSpan(0,0,4);
                dispatcherTimer.Start();
            }
        }

        /// <summary>
        /// Closes through Button_Click with null arguments, which the handler does not read.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            Button_Click(null,null);
            dispatcherTimer.IsEnabled = false;
        }


        public CustomMessageBox(int msgTypeCode, string msgString)
        {
            this.InitializeComponent();
            VM = new DlgViewModel(this);
            txtBlkMessage.Text = msgString;

            // Same title rule as the auto-close constructor, but no timer is started.
            VM.Title = msgTypeCode == (int)enumMessageType.SuccessMsg ? "Success Message" : (msgTypeCode == (int)enumMessageType.ErrorMsg ? "Error Message" : "Warnnig Message");

        }

        public CustomMessageBox(int msgTypeCode, string header,string msgString)
        {
            this.InitializeComponent();
            VM = new DlgViewModel(this);
            txtBlkMessage.Text = msgString;

            // The header is used as the title exactly as given.
            VM.Title = header;

        }
        #endregion

        #region Events
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // An auto-close timer is stopped, so it does not close the box a second time.
            dispatcherTimer?.Stop();
            (this.Tag as ModalWithPage).PageReturn(false);
        }
        #endregion
    }

}
