/*
 * Shows ongoing event schedules so the user can pick one, and reports the choice through static
 * fields on MarkAttendance before handing control back to the ModalWithPage stored in the page's
 * Tag. The flag is cleared when the page is built. It is set only when Mark finds a selected
 * schedule with a positive EventID. Cancel clears both the flag and the schedule.
 */
using RenriNor;
using RenriNor.EventAttendanceDB;
using RenriNor.Enums;
using RenriNor.Model;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace EventAttendance.Pages
{
    /// <summary>
    /// Interaction logic for EventOngoingList.xaml
    /// </summary>
    public partial class EventOngoingList : Page
    {
        public EventOngoingList(List<clsEventSchedule> listOfOnGoingEvents)
        {
            InitializeComponent();

            rdo_lstOngoingEvents.ItemsSource = listOfOnGoingEvents;

            MarkAttendance.IsEvtScheduleSelectedForMark = false;
        }

        private void btnMark_Click(object sender, RoutedEventArgs e)
        {
            var selectedEvtSch = new clsEventSchedule();

            // Takes the first item whose IsSelected is true; each ItemsSource entry is cast, so
            // every item must be a clsEventSchedule.
            foreach (var eventSch in rdo_lstOngoingEvents.ItemsSource)
            {
                if (((clsEventSchedule)eventSch).IsSelected == true)
                {
                    selectedEvtSch = (clsEventSchedule)eventSch;
                    break;
                }
            }

            // When nothing was selected, the placeholder created above must fail the EventID
            // check, so the error message shows and the page stays open.
            if (selectedEvtSch != null && selectedEvtSch.EventID > 0)
            {
                MarkAttendance.IsEvtScheduleSelectedForMark = true;
                MarkAttendance.SelectedOngoingEventSchedule = selectedEvtSch;
                (this.Tag as ModalWithPage).PageReturn(true);
            }
            else
            {
                ModalWithPage.ShowModalWithPage(new CustomMessageBox((int)enumMessageType.ErrorMsg, "Please select event to register."));
            }

        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            MarkAttendance.IsEvtScheduleSelectedForMark = false;
            MarkAttendance.SelectedOngoingEventSchedule = null;
            (this.Tag as ModalWithPage).PageReturn(true);
        }
    }
}
