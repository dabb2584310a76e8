/*
 * Defines a document file type that holds one embedded media under its content key and records, as
 * a stored value, the guid of the media it carries. The storage media is built in
 * DocumentInitialize, after the base initialization has run, rather than in the constructor.
 */
using Tortabex.Deployment.Package.Installers.Medias.Providers.Embeded;
using Tortabex.Data;
using Tortabex.Data.Models;
using System;
using Tortabex.Deployment.Common;

namespace Tortabex.Deployment.Installers.Medias.Providers.ExternalArchive
{
    public class ExternalArchiveFile : DocumentObject
    {
        private EmbeddedMedia _StorageMedia;

        public ExternalArchiveFile(string fileName, bool readOnly, string cacheDirectory = null) : base(fileName, readOnly, cacheDirectory) { }

        protected override void DocumentInitialize()
        {
            base.DocumentInitialize();
            // The base initialization must come first because the storage media is built on
            // ContentKey.
            StorageMedia = new EmbeddedMedia(ContentKey.Child("content"));
        }

        public EmbeddedMedia StorageMedia
        {
            get { return _StorageMedia; }
            private set { _StorageMedia = value; }
        }

        /// <summary>
        /// Stored as a document value; reading before any value has been set returns Guid.Empty.
        /// </summary>
        public Guid MediaGuid { get { return this.Get<Guid>("MediaGuid", Guid.Empty); } set { this.Set<Guid>("MediaGuid", value); } }

        protected override Guid DatabaseTypeIdentifier
        {
            // The type identifier and the name below are constants, returned the same on every
            // call.
            get { return new Guid("{B697A1FE-1FE5-41C8-8CF0-377A9272F307}"); }
        }

        protected override string DatabaseTypeIdentifierName
        {
            get { return "Tortabex Installer Archive"; }
        }
    }
}
