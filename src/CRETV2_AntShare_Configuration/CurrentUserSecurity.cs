using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace CRETV2_AntShare_Configuration
{
    /// <summary>
    /// The Windows rights checks of the start-up folder check in App.
    /// </summary>
    public static class CurrentUserSecurity
    {
        public static bool IsRunasAdministrator()
        {
            WindowsPrincipal principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Gives the account full control of the folder, inherited by its subfolders and files.
        /// </summary>
        public static void SetFolderPermission(DirectoryInfo dir, string account)
        {
            DirectorySecurity security = dir.GetAccessControl();
            security.AddAccessRule(new FileSystemAccessRule(account, FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, AccessControlType.Allow));
            dir.SetAccessControl(security);
        }

        /// <summary>
        /// True when the folder allows the account full control; the account is named as the rules
        /// read back, e.g. "Everyone" or "BUILTIN\Users".
        /// </summary>
        public static bool CheckFolderPermissionForUser(DirectoryInfo dir, string account)
        {
            foreach (FileSystemAccessRule rule in dir.GetAccessControl().GetAccessRules(true, true, typeof(NTAccount)))
            {
                if (rule.AccessControlType == AccessControlType.Allow &&
                    (rule.FileSystemRights & FileSystemRights.FullControl) == FileSystemRights.FullControl &&
                    string.Equals(rule.IdentityReference.Value, account, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
