/*
 * Implements a media whose content lives as child entries of one database entry, each content item
 * wrapping the child named by its id. UnLoad drops the key, after which Loaded is false. Flush
 * does nothing, since the content is written into the entry itself.
 */
using Tortabex.Data;
using Tortabex.Data.Models;
using System;

namespace Tortabex.Deployment.Package.Installers.Medias.Providers.Embeded
{
    /// <summary>
    /// Provides a implementation of media for embedded database directkly in package
    /// </summary>
    public class EmbeddedMedia : DeletableKeyObject, IMedia
    {
        public EmbeddedMedia(IEntry key) : base(key) { }

        #region IMedia Membres

        public IMediaContentItem this[string id, bool canCreate = false]
        {
            get
            {
                // canCreate is passed straight to Key.Child, so that flag alone decides whether a
                // missing id is created. A new wrapper is built on every access.
                return new MediaContentItem(Key.Child(id, canCreate));
            }
        }

        public bool Exists(string id)
        {
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException("id");
            // Empty ids are rejected above, before the entry is queried.
            return Key.ChildExists(id);
        }

        public bool Loaded { get { return Key != null; } }

        public void UnLoad()
        {
            Key = null;
        }

        public void Clear()
        {
            Key.ClearChildren();
        }

        public void Flush() { }

        #endregion
    }
}
