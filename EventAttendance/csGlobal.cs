/*
 * Manages badge designs on disk. Each badge is a folder named after the badge under a Badges root,
 * which is the configured DefaultFolderPath or the application data folder. A badge folder holds
 * badge.json with the badge details, badge.xaml with the serialized design canvas, and img_N.png
 * files for its images. DataContextSpy is a WPF helper that takes on an inherited data context and
 * can narrow it to the collection's current item.
 */
using RenriNor.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Xml;
using Microsoft.Win32;
using EAPUtils;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
namespace EventAttendance
{
   public class csGlobal
    {
        public enum MainPages
        {
            Events,
            Attendees,
            MarkAttendance,
            ManualAttendance,
            NameBadges,
            Reports,
            Tags,
            Departments
        }       
        /// <summary>
        /// Creates the application data folder and the badge root if they are missing, so the first
        /// call returns an empty list instead of throwing.
        /// </summary>
        public static List<clsBadge> getBadgeList()
        {
            List<clsBadge> badges = new List<clsBadge>();
            if (!Directory.Exists(Utils.GetAppDataPath()))
            {
                Directory.CreateDirectory(Utils.GetAppDataPath());
            }
            if (!Directory.Exists(GetBadgeFolder()))
            {
                Directory.CreateDirectory(GetBadgeFolder());
            }
            string[] dirs = Directory.GetDirectories(GetBadgeFolder());
            foreach (var dir in dirs)
            {
                // The badge name is the text after the last backslash, e.g.
                // "C:\Data\Badges\Visitor" gives "Visitor", which readBadgeDetails maps back to
                // that folder. A folder without badge.json makes File.ReadAllText throw, and
                // nothing here catches it.
                clsBadge badge = readBadgeDetails(dir.Substring(dir.LastIndexOf("\\") + 1));
                badges.Add(badge);
            }
            // The most recently modified badges come first.
            return badges.OrderByDescending(b => b.lastModified).ToList<clsBadge>();
        }
        /// <summary>
        /// Reads badges from any folder, such as an exported set. This overload does not create
        /// folderPath, so a missing folder throws.
        /// </summary>
        public static List<clsBadge> getBadgeList(string folderPath)
        {
            List<clsBadge> badges = new List<clsBadge>();
            string[] dirs = Directory.GetDirectories(folderPath);
            foreach (var dir in dirs)
            {
                // Each badge's details are read from its own folder under folderPath.
                clsBadge badge = JsonConvert.DeserializeObject<clsBadge>(File.ReadAllText(Path.Combine(dir, "badge.json")));
                badges.Add(badge);
            }
            return badges.OrderByDescending(b => b.lastModified).ToList<clsBadge>();
        }
        public static string CombineAppDataPath(string path)
        {
            return Path.Combine(Utils.GetAppDataPath(), path);
        }
        public static string GetDatabaseFile(string path)
        {
            return Path.Combine(Utils.GetAppDataPath(), path);
        }
        public static string GetBadgeFolder()
        {
            // Example: with DefaultFolderPath set to "D:\Shared" the root is "D:\Shared\Badges".
            // When the setting is missing or empty, the root is the "Badges" folder under the
            // application data path.
            string badgePath = ConfigurationManager.AppSettings["DefaultFolderPath"];
            if (string.IsNullOrEmpty(badgePath))
            {
                return Path.Combine(Utils.GetAppDataPath(), "Badges");
            }            
            return Path.Combine(badgePath, "Badges");
        }
        public static string CombineWithBadgeFolder(string badgeName)
        {
            return Path.Combine(GetBadgeFolder(), badgeName);
        }
        public static string CombineWithBadgeFolder(string badgeName,string file)
        {
            return Path.Combine(Path.Combine(GetBadgeFolder(), badgeName),file);
        }
        public static bool isDatabaseConnected()
        {
            try
            {
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Both outputs start false. canConnect becomes true only after the connection opens and
        /// the query succeeds. dbExists is true when sysdatabases has a row named EmployeeEvents. A
        /// SqlException is swallowed, leaving the outputs at their last values.
        /// </summary>
        private static void IsServerConnected(string connectionString, out Boolean canConnect, out Boolean dbExists)
        {           
              dbExists = false;
          canConnect = false;
            using (SqlConnection cn = new SqlConnection(connectionString))
            {
                try
                { 
                    cn.Open();
                    using (SqlCommand cmd = new SqlCommand("select count(*) from sysdatabases where name = 'EmployeeEvents'", cn))
                    {
                        dbExists = Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                    }
                    cn.Close();
                    canConnect = true;
                }
                catch (SqlException)
                {
                }
            }
        }
        public static clsBadge readBadgeDetails(String name)
        {
            string json = File.ReadAllText(CombineWithBadgeFolder(name, "badge.json"));
            return JsonConvert.DeserializeObject<clsBadge>(json);
        }

        public static void saveBadgeDetails(clsBadge badge)
        {
            // File.CreateText overwrites any existing badge.json. The badge folder must already
            // exist.
            using (StreamWriter file = File.CreateText(CombineWithBadgeFolder(badge.name, "badge.json")))
            {
                JsonSerializer serializer = new JsonSerializer();
                serializer.Serialize(file, badge);
            }
        }

        /// <summary>
        /// Steps run in order: create the folder, save the images, write badge.xaml, then write
        /// badge.json. Any exception makes this return false, and files written before the failure
        /// stay on disk.
        /// </summary>
        public static bool saveBadge(Canvas canvas, clsBadge badge)
        {
            try
            {                                
                var path = CombineWithBadgeFolder(badge.name);
                if(!Directory.Exists(path)) Directory.CreateDirectory(path);
                // saveImages has to run before XamlWriter.Save, because it clears each image's
                // Source and records the file name in the element's tag.
                saveImages(canvas, path);
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                xmlWriterSettings.Indent = true;
                // The writer is disposed even when serializing throws, so badge.xaml is not left
                // locked.
                using (XmlWriter xmlWriter = XmlWriter.Create(Path.Combine(path, "badge.xaml"), xmlWriterSettings))
                {
                    XamlDesignerSerializationManager sm = new XamlDesignerSerializationManager(xmlWriter);
                    XamlWriter.Save(canvas, sm);
                    xmlWriter.Close();
                }
                saveBadgeDetails(badge);                
                return true;
            }
            catch (Exception)
            {                
                return false;
            }
        }
        private static void saveImages(Canvas canvas, string path)
        {
            int i = 0;
            // The foreach casts each child to Control, so a child that is not a Control makes the
            // loop throw.
            foreach (Control ctrl in canvas.Children)
            {
                var eleComp = ctrl.Tag as clsElement;                               
                if (ctrl is ContentControl)
                {
                    if (eleComp.type == (int)enumElement.IMAGE)
                    {
                        var image = (ctrl as ContentControl).Content as Image;
                        // i counts only images, so a canvas holding an image, a text item and
                        // another image saves img_0.png and img_1.png.
                        var imgName = "img_" + i.ToString() + ".png";                        
                        var fullName = Path.Combine(path, imgName);
                        PngBitmapEncoder encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create((BitmapSource)image.Source));
                        using (FileStream stream = new FileStream(fullName, FileMode.Create))
                            encoder.Save(stream);
                        // After the PNG is written the bitmap is dropped from the control. The
                        // element keeps only the file name in imageName, so the XAML does not
                        // carry the image data.
                        image.Source = null;
                        eleComp.imageName = imgName;
                        i++;
                    }

                }
            }
        }
        public static bool badgeWithSameNameExists(string name)
        {
            // Badge names clash when a folder with that name already exists under the badge root.
            return Directory.Exists(CombineWithBadgeFolder(name));
        }
    }
    /// <summary>
    /// As a Freezable, a DataContextSpy placed in resources still receives the inherited
    /// DataContext. The empty Binding in the constructor binds its DataContext to that inherited
    /// context. The coercion callback then replaces a collection with the current item of its
    /// default view.
    /// </summary>
    public class DataContextSpy : Freezable
    {
        public static readonly DependencyProperty DataContextProperty =
            FrameworkElement.DataContextProperty.AddOwner(typeof(DataContextSpy),
                                       new PropertyMetadata(null, null, OnCoerceDataContext));

        public DataContextSpy()
        {
            BindingOperations.SetBinding(this, DataContextProperty, new Binding());
            // default value
            IsSynchronizedWithCurrentItem = true;
        }

        public bool IsSynchronizedWithCurrentItem { get; set; }

        public object DataContext
        {
            get { return GetValue(DataContextProperty); }
            set { SetValue(DataContextProperty, value); }
        }

        private static object OnCoerceDataContext(DependencyObject depObj, object value)
        {
            var spy = depObj as DataContextSpy;
            if (spy == null) return value;
            if (spy.IsSynchronizedWithCurrentItem)
            {
                // When synchronization is off or no view is returned, the value is passed through
                // unchanged.
                var view = CollectionViewSource.GetDefaultView(value);
                if (view != null) return view.CurrentItem;
            }
            return value;
        }

        /// <summary>
        /// Freezable needs this override to create new instances when it is cloned.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new DataContextSpy();
        }
    }


}
