using System;
using Tortabex.Data;
using Tortabex.Data.Models;

namespace Tortabex.Deployment.OSAL.CommonLogic.RegistrationTools
{
    public class RegisteredProduct : DeletableKeyObject
    {
        public RegisteredProduct(IEntry key) : base(key)
        {
        }

        /// <summary>
        /// Parsed again on every read; a key name that is not a GUID makes new Guid throw
        /// FormatException.
        /// </summary>
        public Guid ProductGuid => new Guid(Key.Name);
        /// <summary>
        /// Value names come from nameof, so renaming a property changes the stored name, and the
        /// property no longer finds data written under the old name.
        /// </summary>
        public string ProductName { get => Get<string>(nameof(ProductName), null); set => Set(nameof(ProductName), value); }
        public string ProductAuthor { get => Get<string>(nameof(ProductAuthor), null); set => Set(nameof(ProductAuthor), value); }
        public string ProductCompany { get => Get<string>(nameof(ProductCompany), null); set => Set(nameof(ProductCompany), value); }
        public string ProductUrl { get => Get<string>(nameof(ProductUrl), null); set => Set(nameof(ProductUrl), value); }
        public Version ProductVersion { get => Get<Version>(nameof(ProductVersion), new Version(0, 0, 0, 0)); set => Set(nameof(ProductVersion), value); }
        public string TargetPath { get => Get<string>(nameof(TargetPath), null); set => Set(nameof(TargetPath), value); }
        public string RegistrationProductIndex { get => Get<string>(nameof(RegistrationProductIndex), null); set => Set(nameof(RegistrationProductIndex), value); }
        public string RegistrationStorage { get => Get<string>(nameof(RegistrationStorage), null); set => Set(nameof(RegistrationStorage), value); }
        public string RuntimeInstanceStorage { get => Get<string>(nameof(RuntimeInstanceStorage), null); set => Set(nameof(RuntimeInstanceStorage), value); }
        public string CmdLine_Delete { get => Get<string>(nameof(CmdLine_Delete), null); set => Set(nameof(CmdLine_Delete), value); }
        public string CmdLine_Modify { get => Get<string>(nameof(CmdLine_Modify), null); set => Set(nameof(CmdLine_Modify), value); }
        public string CmdLine_ReInstall { get => Get<string>(nameof(CmdLine_ReInstall), null); set => Set(nameof(CmdLine_ReInstall), value); }
        public string InstalledCulture { get => Get<string>(nameof(InstalledCulture), null); set => Set(nameof(InstalledCulture), value); }
    }
}
