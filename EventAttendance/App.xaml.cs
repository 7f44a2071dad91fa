using Dapper;
using EAPUtils;
using EventAttendance.Pages;
using RenriNor.EventAttendanceDB;
using RenriNor.Model;
using System;
using System.Configuration;
using System.IO;
using System.Windows;

namespace EventAttendance
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Prepares the data folder, the database and the receipt template, reads the print and
        /// RFID settings, then asks for the first user when there is none and shows Login.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            log4net.Config.XmlConfigurator.Configure();

            // |DataDirectory| in EAPConnectionStr is the app data folder, so the connection string
            // names the same file as Utils.GetDBFilePath().
            AppDomain.CurrentDomain.SetData("DataDirectory", Utils.GetAppDataPath());
            string template = Utils.GetStickerFilePath("PrintTemplate.rtf");
            Directory.CreateDirectory(Utils.GetDBFolder());
            Directory.CreateDirectory(Path.GetDirectoryName(template));

            if (!File.Exists(Utils.GetDBFilePath()))
            {
                using (var conn = BaseDB.getDefaultConnection())
                {
                    conn.Open();
                    conn.Execute(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Schema.sql")));
                }
            }
            if (!File.Exists(template))
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrintTemplate.rtf"), template);

            GlobalClass.AllowPrint = string.Equals(ConfigurationManager.AppSettings["AllowPrint"], "true", StringComparison.OrdinalIgnoreCase);
            GlobalClass.PrinterName = ConfigurationManager.AppSettings["PrinterName"];
            GlobalClass.AllowRFIDReader = string.Equals(ConfigurationManager.AppSettings["AllowRFIDReader"], "true", StringComparison.OrdinalIgnoreCase);

            // The dialogs come and go with no other window open, so shutdown stays explicit until
            // Login has opened MainWindow or MarkAttendanceWindow; from then on closing the last
            // window ends the program. Cancelling either dialog ends it at once.
            if (!ApplicationSetup.isAnyKeyExist())
                ModalWithPage.ShowModalWithPage(new PasswordSetup());
            if (ApplicationSetup.isAnyKeyExist())
                ModalWithPage.ShowModalWithPage(new Login());
            if (Windows.Count == 0)
                Shutdown();
            else
                ShutdownMode = ShutdownMode.OnLastWindowClose;
        }

        /// <summary>
        /// Ends the RFID reader thread of MarkAttendance, which would otherwise keep the process
        /// alive after the last window has closed.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            GlobalClass.StopRFIDThread = true;
            base.OnExit(e);
        }
    }
}
