/*
 * Holds the fields of one application uninstall entry that NativeUtils reads and writes for
 * RegistrationProvider. These cover display data, the install date and location, the uninstall and
 * modify command strings, and the registration and runtime instance folders.
 */
namespace Tortabex.Deployment.OSAL.Windows.Win32
{
    #region Usings

    using System;
    using System.Xml.Serialization;

    using Microsoft.Win32;

    using Tortabex.Deployment;
    using Tortabex.Deployment.Common;
    using Tortabex.Deployment.Common.Exceptions;
    using Tortabex.Deployment.Package;
    using Tortabex.Deployment.Package.Products;
    using Tortabex.Deployment.RuntimeManager;

    #endregion


    /// <summary>
    /// A plain data holder: each property reads or writes its backing field with no checks.
    /// </summary>
    public class UninstallInformations
    {
        #region Fields

        /// <summary>
        /// Eight-digit date format (year, then month, then day) that RegistrationProvider uses to
        /// fill InstallDate.
        /// </summary>
        public const string InstallDateFmt = "yyyyMMdd";
        /// <summary>
        /// The default is eight zeros, the same width as InstallDateFmt output, for entries whose
        /// date was never set.
        /// </summary>
        private string installDate = "00000000";
        private Version version = new Version(0,0,0,0);

        #endregion


        #region Properties

        public string Comments
        {
            get { return this.comments; }
            set { this.comments = value; }
        }

        public string Contact
        {
            get { return contact; }
            set { contact = value; }
        }

        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; }
        }

        /// <summary>
        /// Text form of the version, stored separately from Version; RegistrationProvider fills
        /// both from the same product version.
        /// </summary>
        public string DisplayVersion
        {
            get { return displayVersion; }
            set { displayVersion = value; }
        }

        /// <summary>
        /// RegistrationProvider sets this to 0 when it builds a new entry.
        /// </summary>
        public long EstimatedSize
        {
            get { return estimatedSize; }
            set { estimatedSize = value; }
        }

        public string InstallDate
        {
            get { return this.installDate; }
            set { this.installDate = value; }
        }

        public string InstallLocation
        {
            get { return installLocation; }
            set { installLocation = value; }
        }

        public string InstallSource
        {
            get { return installSource; }
            set { installSource = value; }
        }

        public string Publisher
        {
            get { return publisher; }
            set { publisher = value; }
        }

        public string URLInfoAbout
        {
            get { return uRLInfoAbout; }
            set { uRLInfoAbout = value; }
        }

        public string URLUpdateInfo
        {
            get { return uRLUpdateInfo; }
            set { uRLUpdateInfo = value; }
        }

        public Version Version
        {
            get { return this.version; }
            set { this.version = value; }
        }

        /// <summary>
        /// When both UninstallString and ModifyString are empty,
        /// RegistrationProvider.UnRegisterProductAction deletes the whole entry instead of
        /// rewriting it.
        /// </summary>
        public string UninstallString
        {
            get { return uninstallString; }
            set { uninstallString = value; }
        }

        public string ModifyString
        {
            get { return modifyString; }
            set { modifyString = value; }
        }

        /// <summary>
        /// RegistrationProvider does not set this when it builds a new entry, so there it stays
        /// null.
        /// </summary>
        public string DisplayIcon
        {
            get { return displayIcon; }
            set { displayIcon = value; }
        }

        public string RegistrationDirectory
        {
            get { return registrationDirectory; }
            set { registrationDirectory = value; }
        }

        public string InstanceDirectory
        {
            get { return instanceDirectory; }
            set { instanceDirectory = value; }
        }

        #endregion


        #region Members

        private string comments;
        private string contact;
        private string displayName;
        private string displayVersion;
        private long estimatedSize;
        private string installLocation;
        private string installSource;
        private string publisher;
        private string uRLInfoAbout;
        private string uRLUpdateInfo;
        private string uninstallString;
        private string modifyString;
        private string displayIcon;
        private string registrationDirectory;
        private string instanceDirectory;

        #endregion
    }
}
