using RenriNor.Model;

namespace EventAttendance.Pages
{
    /// <summary>
    /// This class is used as a model that is bound to the list of guests on the AddGuest.xaml
    /// </summary>
    public class GuestModel
    {
        public int Id { get; set; }
        /// <summary>
        /// A row is saved only when both FirstName and LastName are non-empty.
        /// </summary>
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmailAddress { get; set; }
    }
}
