/*
 * Supplies fixed folder locations under one base folder on drive C, plus a per-user data folder.
 * UserDirectoryPath builds a Users folder under DataDirectoryPath and a subfolder named after the
 * current Windows account. It creates either folder when it is absent, so every read may touch the
 * disk. The path fields are plain public statics, read wherever a location is needed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Obrinix.Common
{
    using Obrinix.Common.Utility;

    public sealed class ApplicationInformation
    {
        /// <summary>
        /// Reading this property has side effects: missing folders are created, and only a newly
        /// created user folder gets the access rules below. An existing folder is returned as it
        /// is, with whatever rules it already has. Errors from creating directories or setting
        /// permissions reach the caller uncaught.
        /// </summary>
        public static string UserDirectoryPath
        {
            get
            {
                // Usersフォルダの確認
                string path = System.IO.Path.Combine(DataDirectoryPath, "Users");
                if (!System.IO.Directory.Exists(path))
                {
                    System.IO.Directory.CreateDirectory(path);
                }

                // 各ユーザディレクトリの確認
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                string domainUserString = identity.Name;
                IEnumerable<string> names = domainUserString.Split(new char[] { '\\' });
                string name = names.Last();
                string userDirPath = System.IO.Path.Combine(path, name);
                if (!System.IO.Directory.Exists(userDirPath))
                {
                    var folderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
                    // Grants full control to the current account, System and Administrators only:
                    // rules inherited from the parent folders are dropped. Subfolders and files
                    // inherit these.
                    System.Security.AccessControl.DirectorySecurity dSecurity = new System.Security.AccessControl.DirectorySecurity();
                    dSecurity.SetAccessRuleProtection(true, false);

                    // 現在のユーザ…Full
                    dSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
                        domainUserString,
                        System.Security.AccessControl.FileSystemRights.FullControl,
                        System.Security.AccessControl.InheritanceFlags.ContainerInherit |
                        System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                        System.Security.AccessControl.PropagationFlags.None,
                        System.Security.AccessControl.AccessControlType.Allow));
                    // System …Full
                    dSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
                        "System",
                        System.Security.AccessControl.FileSystemRights.FullControl,
                        System.Security.AccessControl.InheritanceFlags.ContainerInherit |
                        System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                        System.Security.AccessControl.PropagationFlags.None,
                        System.Security.AccessControl.AccessControlType.Allow));
                    // Admin …Full
                    dSecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(
                        "Administrators",
                        System.Security.AccessControl.FileSystemRights.FullControl,
                        System.Security.AccessControl.InheritanceFlags.ContainerInherit |
                        System.Security.AccessControl.InheritanceFlags.ObjectInherit,
                        System.Security.AccessControl.PropagationFlags.None,
                        System.Security.AccessControl.AccessControlType.Allow));

                    System.IO.Directory.CreateDirectory(userDirPath, dSecurity);
                }

                return userDirPath;
            }
        }
        /// <summary>
        /// Static initializers run in text order, so this field must stay above the three fields
        /// built from it. Below them it would still be null when they are computed, and they would
        /// become just "Data", "Data\Temp" and "Log".
        /// </summary>
        private static String DataDirectoryBase = @"C:\OBRINIXApp\";
        /// <summary>
        /// These derived paths are computed once, at type load. Reassigning DataDirectoryPath later
        /// changes UserDirectoryPath, which reads it on every call, but not
        /// DataDirectoryPathForTemporary or LogDirectory.
        /// </summary>
        public static String DataDirectoryPath = DataDirectoryBase + @"Data";
        public static String DataDirectoryPathForTemporary = DataDirectoryBase + @"Data\Temp";
        public static String LocalDeviceId = "Local";
        public static String LogDirectory = DataDirectoryBase + @"Log";
    }
}
