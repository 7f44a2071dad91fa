/*
 * Defines the attendee row mapped to the attendee table, with change notification tied to the
 * photo file name.
 */
using Dapper.Contrib.Extensions;

namespace RenriNor.Model
{
    [Table("attendee")]
    public class BaseAttendee : BaseDataModel
    {
        private string _Photo;

        /// <summary>
        /// Dapper.Contrib takes ID as the key by its naming convention, since no [Key] attribute is
        /// given.
        /// </summary>
        public long ID { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Company { get; set; }

        /// <summary>
        /// The setter notifies under the name PhotoImage, not Photo, so bindings to the image built
        /// in clsAttendee re-read it when the file name changes.
        /// </summary>
        public string Photo
        {
            set
            {
                _Photo = value;
                OnPropertyChanged("PhotoImage");
            }
            get
            {
                return _Photo;
            }
        }

        public int? DepartmentID { get; set; }

        public string BadgeID { get; set; }

        public string AttendeeID { get; set; }

        public string EmailAddress { get; set; }

        public bool IsActive { get; set; }

        public System.DateTime CreatedOn { get; set; }
    }
}
