using System;
using Tortabex.Data.Models;
using Tortabex.Data;
using Tortabex.Deployment.Package.Objects;
using Tortabex.Deployment.OSAL.IO;

namespace Tortabex.Deployment.Package.Files
{
    /// <summary>
    /// Objet fichier de la base de donnée.
    /// </summary>
    public class File : DeletableKeyObject
    {
        private ArchiveReference _data;
        private FilesContainer _filesContainer;
        private BackupDataObject _backup;
        private IEntry _propertiesKey;
        private InstallableObjectEvents _events;

        /// <summary>
        /// Obtient l'archive du fichier
        /// </summary>
        public ArchiveReference Data { get => _data; private set => _data = value; }

        /// <summary>
        /// Obtient le repertoire parent du fichier
        /// </summary>
        public FilesContainer FilesContainer { get => _filesContainer; private set => _filesContainer = value; }

        /// <summary>
        /// Obtient ou défini la sauvegarde du fichier
        /// </summary>
        public BackupDataObject Backup { get => _backup; private set => _backup = value; }

        /// <summary>
        /// Vérifie si la sauvegarde du fichier est present
        /// </summary>
        public Boolean HasBackup
        {
            get { return Backup != null; }
        }

        /// <summary>
        /// Initialise une nouvelle instance de la classe File.
        /// </summary>
        /// <param name="filesContainer">Repertoire parent du fichier</param>
        /// <param name="key">Cléf de la base de donnée pour accéder à l'objet File</param>
        public File(FilesContainer filesContainer, IEntry key)
            : base(key)
        {
            if (filesContainer == null)
                throw new ArgumentNullException("filesContainer");

            FilesContainer = filesContainer;
            Data = new ArchiveReference(key.Child("data"));
            PropertiesKey = key.Child("properties");

            Events = new InstallableObjectEvents(key.Child("events"));

            IEntry backupEntry;

            // A backup is only wrapped if its entry already exists, so opening a file never
            // creates a backup entry.
            if (Key.TryGetChild("backup", out backupEntry))
            {
                Backup = new BackupDataObject(backupEntry);
                // When the backup is deleted, the reference is cleared so that HasBackup turns
                // false again.
                Backup.OnAfterDelete += (sender, e) =>
                {
                    Backup = null;
                };
            }
        }

        /// <summary>
        /// Obtient ou créé la sauvegarde du fichier
        /// </summary>
        public BackupDataObject GetOrCreateBackup()
        {
            if (!HasBackup)
            {
                // As in the constructor, deleting the backup clears the reference.
                Backup = new BackupDataObject(Key.Child("backup"));
                Backup.OnAfterDelete += (sender, e) =>
                {
                    Backup = null;
                };
            }
            return Backup;
        }

        /// <summary>
        /// Addresse du fichier dans la destination
        /// </summary>
        public string Name
        {
            get
            {
                return Key.Name;
            }
            set
            {
                // Renaming the key also changes the default TargetName, because TargetName falls
                // back to Name.
                Key.Name = value;
            }
        }

        /// <summary>
        /// Adresse de la cible dans la destination
        /// (si un nom de cible
        /// specifique est capable de specifier 
        /// Name devrait etre derive)
        /// </summary>
        public string TargetName
        {
            // When no TargetName is stored, the file name is used instead.
            get { return Get<string>("TargetName", Name); }
            set { Set<string>("TargetName", value); }
        }

        /// <summary>
        /// Un nom de cible null ou empty est il acceptable
        /// </summary>
        public Boolean CanHaveEmptyTargetName
        {
            get { return Get<Boolean>("CanHaveEmptyTargetName", false); }
            set { Set<Boolean>("CanHaveEmptyTargetName", value); }
        }

        /// <summary>
        /// Resultat du nom de cible que peux acceuillire
        /// la sortie du fichier...
        /// </summary>
        public string FinalTargetName
        {
            get
            {
                var targetName = TargetName;
                // An empty stored target falls back to Name unless empty targets are allowed. For
                // example, TargetName "" with the flag off gives Name, and with the flag on gives
                // "".
                if (String.IsNullOrEmpty(targetName) && !CanHaveEmptyTargetName)
                    return Name;
                else
                    return targetName;
            }
        }

        /// <summary>
        /// Attribut du fichier à l'installation
        /// </summary>
        public IOObjectAttributes Attributes
        {
            get
            {
                // When no attribute value is stored, installation uses Normal.
                return Get<IOObjectAttributes>("Attributes", IOObjectAttributes.Normal);
            }
            set
            {
                Set<IOObjectAttributes>("Attributes", value);
            }
        }

        /// <summary>
        /// Obtient la selection des propriétés du fichier
        /// </summary>
        public IEntry PropertiesKey { get => _propertiesKey; private set => _propertiesKey = value; }

        /// <summary>
        /// Obtient les evenements du fichier
        /// </summary>
        public InstallableObjectEvents Events { get => _events; private set => _events = value; }
    }
}
