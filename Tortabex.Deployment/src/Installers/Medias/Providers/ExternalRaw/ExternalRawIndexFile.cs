/*
 * Opens the index document of an external raw media, stored as Index.dat inside the given base
 * directory. It exposes the media's GUID and its raw entry container. RawContent is assigned only
 * in DocumentInitialize, under the rawcontent child of the document's content key.
 */
#region Using Directives
using System;
using System.IO;

using Tortabex.Data;
using Tortabex.Data.Models;
#endregion

namespace Tortabex.Deployment.Installers.Medias.Providers.ExternalRaw
{
    public class ExternalRawIndexFile : DocumentObject
    {
        #region Constructors
        public ExternalRawIndexFile(string baseDirectory, bool readOnly, string cacheDirectory = null) :
            base(Path.Combine(baseDirectory, "Index.dat"), readOnly, cacheDirectory)
        {
            // This check runs after the base call. A null baseDirectory therefore fails first in
            // Path.Combine with its own ArgumentNullException, and only an empty one reaches this
            // check.
            if (string.IsNullOrEmpty(baseDirectory))
                throw new ArgumentNullException("baseDirectory");

            BaseDirectory = baseDirectory;
        }
        #endregion

        protected override Guid DatabaseTypeIdentifier
        {
            // Constant identifier for this document kind, the same value on every read.
            get { return new Guid("{CED767CD-031E-48B3-A930-94B2C19ED5FA}"); }
        }

        protected override string DatabaseTypeIdentifierName
        {
            get { return "External Raw Archive Index file"; }
        }

        protected override void DocumentInitialize()
        {
            base.DocumentInitialize();

            this.RawContent = new ExternalRawEntryContainer(base.ContentKey.Child("rawcontent"), this);
        }

        public string BaseDirectory { get; private set; }

        public Guid MediaGuid
        {
            // Returns Guid.Empty when no value has been stored.
            get { return Get<Guid>("MediaGuid", Guid.Empty); }
            set { Set("MediaGuid", value); }
        }

        public ExternalRawEntryContainer RawContent { get; private set; }
    }
}
