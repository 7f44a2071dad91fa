/*
 * Extends the attendee row with display values: a full name, today's date, alias IDs and a photo
 * image. PhotoImage builds a new BitmapImage on every read, either from the photo file or from a
 * bundled placeholder. The Photo setter in BaseAttendee notifies under that name to trigger a
 * re-read.
 */
using EAPUtils;
using RenriNor.EventAttendanceDB;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Windows.Media.Imaging;

namespace RenriNor.Model
{
    public class clsAttendee : BaseAttendee

    {
        public string FullName
        {
            // A null part becomes empty, so FirstName "A" with a null LastName gives "A " with a
            // trailing space.
            get { return FirstName + " " + LastName; }
        }

        public string Date
        {
            // Gives the date at the time of reading, not CreatedOn, with the full month name, a
            // two-digit day and a four-digit year.
            get { return DateTime.Now.ToString("MMMM dd, yyyy"); }
        }

        /// <summary>
        /// SecondaryID and EmployeeID both return AttendeeID, and UniqueID returns EmailAddress;
        /// all three are read-only aliases.
        /// </summary>
        public string SecondaryID { get { return AttendeeID; } }
        public string EmployeeID { get { return AttendeeID; } }
        public string UniqueID { get { return EmailAddress; } }

        public string DepartmentName { get; set;  }

        public string UploadErrorMsg { get; set; }

        public BitmapImage PhotoImage
        {
            get
            {
                System.Uri imagePath;
                // A null or whitespace Photo uses the placeholder pack URI; otherwise Photo is
                // treated as a file name under the images folder.
                if (string.IsNullOrWhiteSpace(Photo))
                    imagePath = new System.Uri("pack://application:,,,/EventAttendance;component/Res/user-placeholder.jpg",UriKind.RelativeOrAbsolute);
                else
                    imagePath = new System.Uri(System.IO.Path.Combine(Utils.GetImagesFolder(), Photo));

                BitmapImage bitmapImage;
                try
                {
                    bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    // OnLoad reads the whole file during EndInit so the file is not held open, and
                    // IgnoreImageCache forces a fresh read when a file is replaced under the same
                    // name.
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    bitmapImage.UriSource = imagePath;
                    bitmapImage.EndInit();
                    return bitmapImage;
                }
                catch (Exception)
                {
                    imagePath = new System.Uri("pack://application:,,,/EventAttendance;component/Res/user-placeholder.jpg",UriKind.RelativeOrAbsolute);
                    bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapImage.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                    bitmapImage.UriSource = imagePath;
                    bitmapImage.EndInit();
                    return bitmapImage;
                }
            }
        }
        
        public string HostFirstName { get; set; }
        public string HostLastName { get; set; }
        public string HostEmailAddress { get; set; }

        /// <summary>
        /// Each instance starts with its own empty lists, so callers can add items without a null
        /// check.
        /// </summary>
        public List<clsTag> Tags = new List<clsTag>();
        public List<clsAttendeeTag> AttendeeTags = new List<clsAttendeeTag>();
    }
}
