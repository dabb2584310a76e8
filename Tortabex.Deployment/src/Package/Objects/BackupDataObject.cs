/*
 * Backup data stored in one entry. The file content is the key's value blob, the attributes
 * default to Archive when unset, and extra properties sit under the properties child property.
 */
#region Using Directives
using System.IO;

using Tortabex.Data;
using Tortabex.Data.Models;

using Tortabex.Deployment.OSAL.IO;
#endregion

namespace Tortabex.Deployment.Package.Objects
{
    public class BackupDataObject : DeletableKeyObject
    {
        public BackupDataObject(IEntry key) : base(key)
        {
            this.PropertiesKey = this.Key.Property("properties");
        }

        public IOObjectAttributes Attributes
        {
            get { return Get("Attributes", IOObjectAttributes.Archive); }
            set { Set("Attributes", value); }
        }
        public IEntry PropertiesKey { get; private set; }
        public Stream Content { get { return Key.ValueField.BlobStream; } }
    }
}
