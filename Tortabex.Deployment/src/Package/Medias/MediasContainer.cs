/*
 * Container of a product's media, keyed by GUID. Each key is stored as the GUID's string form and
 * parsed back with new Guid. It also exposes the embedded property of its own key.
 */
#region Using Directives
using System;

using Tortabex.Data;
using Tortabex.Data.Models;

using Tortabex.Deployment.OSAL.IO;
using Tortabex.Deployment.Package.Objects;
using Tortabex.Deployment.Package.Products;
#endregion

namespace Tortabex.Deployment.Package.Medias
{
    public class MediasContainer : ContainerObject<Guid, Media>
    {
        #region Properties
        public Product Product { get; private set; }

        public IEntry EmbeddedContentKey { get; private set; }
        #endregion

        #region Constructors
        public MediasContainer(Product product, IEntry key) : base(key)
        {
            if (product == null)
                throw new ArgumentNullException("package");

            this.Product = product;
            this.EmbeddedContentKey = this.Key.Property("embedded");
        }
        #endregion

        #region Data Mapping Override
        protected override Guid MapKeyForName(string name)
        {
            // Throws FormatException for an entry name that is not a valid GUID string.
            return new Guid(name);
        }

        protected override string MapNameForKey(Guid key)
        {
            return key.ToString();
        }

        protected override void ValidateKey(Guid key)
        {
            base.ValidateKey(key);

            // Guid.Empty is refused as a media id.
            if (key.Equals(Guid.Empty))
                throw new ArgumentNullException("key");
        }

        protected override Media ObjectForKey(Guid key, IEntry entry)
        {
            return new Media(this, entry);
        }
        #endregion
    }
}
