/*
 * Media content element stored directly in a package entry. Its blob is the key's value field, and
 * its properties live under the properties child property.
 */
#region Using Directives
using System.Security.Cryptography;
using System.IO;

using Tortabex.Data;
using Tortabex.Data.Models;

using Tortabex.Deployment.Package.Installers.Medias.Providers;
#endregion

namespace Tortabex.Deployment.Package.Installers.Medias.Providers.Embeded
{
    public class MediaContentItem : DeletableKeyObject, IMediaContentItem
    {
        public MediaContentItem(IEntry key)
            : base(key)
        {
            this.PropertiesKey = this.Key.Property("properties");
        }

        public IEntry PropertiesKey { get; private set; }

        /// <summary>
        /// Returns the value field's BlobStream for every call.
        /// </summary>
        public Stream OpenBlob(bool canCreate) { return this.Key.ValueField.BlobStream; }
    }
}
