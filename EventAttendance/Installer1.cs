/*
 * During setup, after the base install step, this grants the built-in authenticated-users group
 * read-and-execute rights on the folder passed as the "folder" install parameter. Nothing is
 * changed if that parameter is missing or empty, or if the folder does not exist.
 */
using Microsoft.Win32;
using System.Collections;
using System.Configuration.Install;
using System.Security.AccessControl;
using System.Security.Principal;
using System.IO;

namespace EventAttendance
{
    [System.ComponentModel.RunInstaller(true)]
    public class Installer1 : Installer
    {
        private System.ComponentModel.IContainer components = null;

        public Installer1()
        {
            InitializeComponent();
        }
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);
            // Reads the "folder" value the setup supplied to this install run; it is null when no
            // such parameter was given.
            string dest = Context.Parameters["folder"];
            // Authenticated users are named by their well-known SID, so no domain SID is needed
            // and null is passed.
            var sid = new SecurityIdentifier(
        WellKnownSidType.AuthenticatedUserSid, null);


            // Users may read and run the program; only administrators may write to its folder,
            // since the program keeps its data under the user's application data.
            var readAndExecute = new FileSystemAccessRule(
                sid,
                FileSystemRights.ReadAndExecute,
                AccessControlType.Allow
            );
            if (!string.IsNullOrEmpty(dest))
            {
                if (Directory.Exists(dest))
                {
                    // The folder's current ACL is read, extended and written back, so the entries
                    // it already has are kept alongside the new rule.
                    var acl = Directory.GetAccessControl(dest);
                    acl.AddAccessRule(readAndExecute);
                    Directory.SetAccessControl(dest, acl);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }
    }
}
