/*
 * Writes, reads back and deletes a product's add/remove programs entry in the registry, and tells
 * the shell that file associations changed. Every entry method resolves the root hive from the
 * admin flag and the key path from the product GUID, so register, query and unregister must get
 * the same pair to reach the same entry. RegisterApplicationUninstall stores each field under a
 * fixed value name, and IsRegisteredApplicationUninstall reads the same names back. On the way in
 * the version is packed into one DWORD, and on the way out it is unpacked.
 */
namespace Tortabex.Deployment.OSAL.Windows.Win32
{
    #region Usings
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;
    #endregion

    /// <summary>
    /// Shell refresh and the add/remove programs entry of a product, under
    /// Software\Microsoft\Windows\CurrentVersion\Uninstall\{productGuid} of HKLM for an
    /// administrator product, of HKCU otherwise.
    /// </summary>
    public static class NativeUtils
    {
        #region Shell

        /// <summary>
        /// These are the SHChangeNotify event and flag values. This event carries no items, which
        /// is why UpdateExplorerIcons passes two zero pointers.
        /// </summary>
        const int SHCNE_ASSOCCHANGED = 0x08000000;
        const int SHCNF_IDLIST = 0x0000;

        [DllImport("shell32.dll")]
        static extern void SHChangeNotify(int wEventId, int uFlags, IntPtr dwItem1, IntPtr dwItem2);

        /// <summary>
        /// Tells the shell that associations and icons changed, so it reloads them.
        /// </summary>
        public static void UpdateExplorerIcons()
        {
            SHChangeNotify(SHCNE_ASSOCCHANGED, SHCNF_IDLIST, IntPtr.Zero, IntPtr.Zero);
        }

        #endregion

        #region Add/remove programs entry

        const string UninstallKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\";

        static string GetEntryPath(Guid productGuid)
        {
            // The "B" format writes the GUID as hyphenated hex groups inside braces, so the
            // product key is named {...} under the Uninstall key.
            return UninstallKeyPath + productGuid.ToString("B");
        }

        static RegistryKey GetRoot(bool admin)
        {
            return admin ? Registry.LocalMachine : Registry.CurrentUser;
        }

        /// <summary>
        /// Returns false and leaves informations null when the key does not exist. The key is
        /// opened read-only. An absent value reads as an empty string, or as 0 for the DWORDs. The
        /// ModifyPath value lands in ModifyString.
        /// </summary>
        public static bool IsRegisteredApplicationUninstall(bool admin, Guid productGuid, out UninstallInformations informations)
        {
            informations = null;
            using (RegistryKey key = GetRoot(admin).OpenSubKey(GetEntryPath(productGuid)))
            {
                if (key == null)
                    return false;

                informations = new UninstallInformations();
                informations.Comments = (string)key.GetValue("Comments", "");
                informations.Contact = (string)key.GetValue("Contact", "");
                informations.DisplayName = (string)key.GetValue("DisplayName", "");
                informations.DisplayVersion = (string)key.GetValue("DisplayVersion", "");
                informations.DisplayIcon = (string)key.GetValue("DisplayIcon", "");
                informations.EstimatedSize = (int)key.GetValue("EstimatedSize", 0);
                informations.InstallDate = (string)key.GetValue("InstallDate", informations.InstallDate);
                informations.InstallLocation = (string)key.GetValue("InstallLocation", "");
                informations.InstallSource = (string)key.GetValue("InstallSource", "");
                informations.Publisher = (string)key.GetValue("Publisher", "");
                informations.URLInfoAbout = (string)key.GetValue("URLInfoAbout", "");
                informations.URLUpdateInfo = (string)key.GetValue("URLUpdateInfo", "");
                informations.UninstallString = (string)key.GetValue("UninstallString", "");
                informations.ModifyString = (string)key.GetValue("ModifyPath", "");
                informations.RegistrationDirectory = (string)key.GetValue("RegistrationDirectory", "");
                informations.InstanceDirectory = (string)key.GetValue("InstanceDirectory", "");
                // Version packs major, minor and build as the installers do: 0xMMmmBBBB.
                int version = (int)key.GetValue("Version", 0);
                // Example: 0x0205012C unpacks to 2.5.300. The revision is never stored, so it is
                // lost.
                informations.Version = new Version((version >> 24) & 0xFF, (version >> 16) & 0xFF, version & 0xFFFF);
                return true;
            }
        }

        /// <summary>
        /// CreateSubKey opens the key if it already exists, so registering again overwrites the
        /// values in place. Null strings are stored as empty strings, so a later read gets ""
        /// rather than a missing value.
        /// </summary>
        public static void RegisterApplicationUninstall(bool admin, Guid productGuid, UninstallInformations informations)
        {
            if (informations == null)
                throw new ArgumentNullException("informations");

            using (RegistryKey key = GetRoot(admin).CreateSubKey(GetEntryPath(productGuid)))
            {
                key.SetValue("Comments", informations.Comments ?? "");
                key.SetValue("Contact", informations.Contact ?? "");
                key.SetValue("DisplayName", informations.DisplayName ?? "");
                key.SetValue("DisplayVersion", informations.DisplayVersion ?? "");
                key.SetValue("DisplayIcon", informations.DisplayIcon ?? "");
                key.SetValue("EstimatedSize", (int)informations.EstimatedSize, RegistryValueKind.DWord);
                key.SetValue("InstallDate", informations.InstallDate ?? "");
                key.SetValue("InstallLocation", informations.InstallLocation ?? "");
                key.SetValue("InstallSource", informations.InstallSource ?? "");
                key.SetValue("Publisher", informations.Publisher ?? "");
                key.SetValue("URLInfoAbout", informations.URLInfoAbout ?? "");
                key.SetValue("URLUpdateInfo", informations.URLUpdateInfo ?? "");
                key.SetValue("UninstallString", informations.UninstallString ?? "");
                key.SetValue("ModifyPath", informations.ModifyString ?? "");
                key.SetValue("RegistrationDirectory", informations.RegistrationDirectory ?? "");
                key.SetValue("InstanceDirectory", informations.InstanceDirectory ?? "");

                Version version = informations.Version ?? new Version(0, 0, 0, 0);
                key.SetValue("Version", (version.Major & 0xFF) << 24 | (version.Minor & 0xFF) << 16 | (Math.Max(version.Build, 0) & 0xFFFF), RegistryValueKind.DWord);
                key.SetValue("VersionMajor", version.Major, RegistryValueKind.DWord);
                key.SetValue("VersionMinor", version.Minor, RegistryValueKind.DWord);

                // Modify is offered only with a modify command, repair never.
                key.SetValue("NoModify", string.IsNullOrEmpty(informations.ModifyString) ? 1 : 0, RegistryValueKind.DWord);
                key.SetValue("NoRepair", 1, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// With throwOnMissingSubKey false, removing an entry that is not there does nothing. Any
        /// subkeys are removed with it.
        /// </summary>
        public static void UnRegisterApplicationUninstall(bool admin, Guid productGuid)
        {
            GetRoot(admin).DeleteSubKeyTree(GetEntryPath(productGuid), false);
        }

        #endregion
    }
}
