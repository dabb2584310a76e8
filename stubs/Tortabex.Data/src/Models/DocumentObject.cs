// Part of the replacement of the outside library Tortabex.Data, written for this project.
using System;
using System.IO;
using Tortabex.Data.Common.Exceptions;
using Tortabex.Data.Implementation;

namespace Tortabex.Data.Models
{
    /// <summary>
    /// A typed document: one database file, loaded whole at construction (or new when the file is
    /// missing and the document writable). Read-only forbids only <see cref="Save"/>.
    /// </summary>
    public abstract class DocumentObject : IDisposable
    {
        private readonly string sourcePath;
        private readonly string tempDirectory;
        private readonly DocumentDatabase database;

        protected DocumentObject(string sourcePath, bool readOnly, string tempDirectory)
        {
            if (string.IsNullOrEmpty(sourcePath))
                throw new ArgumentNullException("sourcePath");
            this.sourcePath = sourcePath;
            this.tempDirectory = tempDirectory;
            ReadOnly = readOnly;
            if (File.Exists(sourcePath))
                database = DocumentDatabase.Load(sourcePath, DatabaseTypeIdentifier);
            else if (readOnly)
                throw new FileNotFoundException("The document does not exist.", sourcePath);
            else
                database = new DocumentDatabase();
            DocumentInitialize();
        }

        protected abstract Guid DatabaseTypeIdentifier { get; }

        protected abstract string DatabaseTypeIdentifierName { get; }

        /// <summary>Called from the constructor; the base calls <see cref="LoadDatabaseObjects"/>.</summary>
        protected virtual void DocumentInitialize()
        {
            LoadDatabaseObjects();
        }

        /// <summary>The base sets <see cref="ContentKey"/>.</summary>
        protected virtual void LoadDatabaseObjects()
        {
            ContentKey = database.Root;
        }

        protected IDatabase Database
        {
            get { return database; }
        }

        protected IEntry ContentKey { get; private set; }

        public bool ReadOnly { get; private set; }

        public bool Closed { get; private set; }

        /// <summary>Writes the whole document to its source path atomically.</summary>
        public void Save()
        {
            if (Closed)
                throw new ObjectDisposedException(GetType().Name);
            if (ReadOnly)
                throw new ReadOnlyException("The document is read-only.");
            database.Save(sourcePath, DatabaseTypeIdentifier, DatabaseTypeIdentifierName);
        }

        /// <summary>Writes a full copy to <paramref name="path"/>; the document stays bound to its source.</summary>
        public void SaveAs(string path, bool overwrite)
        {
            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");
            if (Closed)
                throw new ObjectDisposedException(GetType().Name);
            if (!overwrite && File.Exists(path))
                throw new IOException("The file '" + path + "' already exists.");
            database.Save(path, DatabaseTypeIdentifier, DatabaseTypeIdentifierName);
        }

        /// <summary>Marks the document closed; does not save.</summary>
        public virtual void Close()
        {
            Closed = true;
        }

        public void Dispose()
        {
            Close();
        }

        protected T Get<T>(string name, T defaultValue)
        {
            return KeyObject.GetField(ContentKey, name, defaultValue);
        }

        protected void Set<T>(string name, T value)
        {
            ContentKey[name, true].setValue(value);
        }
    }
}
