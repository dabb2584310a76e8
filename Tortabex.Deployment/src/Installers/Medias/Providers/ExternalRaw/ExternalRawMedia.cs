/*
 * Implements a media backed by a plain directory whose index file holds the media guid and the
 * content table. The constructor creates the directory if it is missing, opens the index, and then
 * does one of two things: it checks the stored guid against the expected one, or it stamps the
 * guid on a new writable media and saves. Content lookups, existence checks and Flush all go
 * through the index, and Loaded reports whether the index is still open.
 */
using Tortabex.Deployment.Package.Installers.Medias.Providers.Embeded;
using System;
using System.IO;

namespace Tortabex.Deployment.Installers.Medias.Providers.ExternalRaw
{
    public class ExternalRawMedia : Package.Installers.Medias.Providers.IMedia
    {
        private string _MediaDirectory;

        /// <summary>
        /// The hard media directory
        /// </summary>
        public string MediaDirectory
        {
            get { return _MediaDirectory; }
            private set { _MediaDirectory = value; }
        }

        private bool _ReadOnly;

        public bool ReadOnly
        {
            get { return _ReadOnly; }
            private set { _ReadOnly = value; }
        }

        private Guid _MediaGuid;

        public Guid MediaGuid
        {
            get { return _MediaGuid; }
            private set { _MediaGuid = value; }
        }

        private ExternalRawIndexFile _Index;

        public ExternalRawIndexFile Index
        {
            get { return _Index; }
            private set { _Index = value; }
        }

        public ExternalRawMedia(string mediaFile, bool readOnly, Guid mediaGuid)
        {
            if (string.IsNullOrEmpty(mediaFile))
                throw new ArgumentNullException("mediaFile");
            MediaDirectory = mediaFile;
            ReadOnly = readOnly;
            MediaGuid = mediaGuid;
            if (!Directory.Exists(MediaDirectory))
            {
                Directory.CreateDirectory(MediaDirectory);
            }
            Index = new ExternalRawIndexFile(MediaDirectory, readOnly, null);
            // Read-only media, and any index that already carries a guid, must match the expected
            // guid. For example, an index holding guid A opened while expecting guid B closes the
            // index and throws. A new writable index still at Guid.Empty takes the else branch
            // instead.
            if (readOnly || Index.MediaGuid != Guid.Empty)
            {
                if (Index.MediaGuid != mediaGuid)
                {
                    Guid foundGuid = Index.MediaGuid;
                    Index.Close();
                    throw new InvalidDataException(string.Format("Le media trouvé a pour guid {0} alors qu'un guid {1} était attendu.", foundGuid, mediaGuid));
                }
            }
            else
            {
                // A writable index with no guid yet is claimed for this media and saved at once.
                Index.MediaGuid = mediaGuid;
                Index.Save();
            }
        }

        #region IMedia Membres

        public bool Loaded { get { return !Index.Closed; } }

        public void UnLoad()
        {
            if (Loaded)
            {
                Index.Close();
            }
        }

        public Package.Installers.Medias.Providers.IMediaContentItem this[string id, bool canCreate = false]
        {
            // An item is created only when the caller asks for it and the media is writable. On a
            // read-only media, canCreate is forced to false.
            get { return Index.RawContent[id, canCreate && !ReadOnly]; }
        }

        public bool Exists(string id)
        {
            return Index.RawContent.ItemExists(id);
        }

        public void Flush()
        {
            Index.Save();
        }

        public void Clear()
        {
            // Only the content table is emptied. The index is not saved here, so saving is left to
            // Flush.
            Index.RawContent.Clear();
            System.Diagnostics.Trace.WriteLine("Incomplete implementation (not needed)");
            System.Diagnostics.Trace.WriteLine(Environment.StackTrace);
        }

        #endregion

    }
}
