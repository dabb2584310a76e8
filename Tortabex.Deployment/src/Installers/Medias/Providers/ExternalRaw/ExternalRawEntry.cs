/*
 * An entry of raw external media whose content is a file under the container's base directory. On
 * construction it stores a file name if none exists. OpenBlob opens that file with the access set
 * by the index's ReadOnly flag, after checking that the resolved path stays inside the base
 * directory.
 */
using System;
using System.IO;
using Tortabex.Deployment.Package.Installers.Medias.Providers;

namespace Tortabex.Deployment.Installers.Medias.Providers.ExternalRaw
{
    public class ExternalRawEntry : Tortabex.Data.Models.DeletableKeyObject, IMediaContentItem
    {
        #region BASE PROPERTIES

        public ExternalRawEntryContainer Container { get; private set; }

        public string BaseDirectory
        {
            get
            {
                return this.Container.Index.BaseDirectory;
            }
        }

        #endregion

        #region TORTABEX PROPERTIES

        public string Path
        {
            get
            {
                return this.Get<string>("Path", null);
            }
            set
            {
                this.Set<string>("Path", value);
            }

        }

        public Tortabex.Data.IEntry PropertiesKey { get; private set; }

        #endregion

        #region CONSTRUCTOR

        public ExternalRawEntry(Tortabex.Data.IEntry key, ExternalRawEntryContainer container)
            : base(key)
        {
            this.Container = container;

            //
            // du coup, il faut avoir un nom de fichier
            // le créer au besoin
            //
            this.PropertiesKey = Key.Property("properties");

            InitializePathIfNeeded();
        }

        #endregion

        void InitializePathIfNeeded()
        {
            if( String.IsNullOrEmpty(this.Path))
            {
                // Only a name is chosen here; no file is created. Key name "img" gives "_img.dat",
                // and if that file exists it tries "_img 2.dat", then "_img 3.dat", until a free
                // name is found.
                string filename = "_" + this.Key.Name + ".dat";
                if( File.Exists( System.IO.Path.Combine(this.BaseDirectory,filename)))
                {
                    int c = 2;
                    do
                    {
                        filename = string.Format("_{0} {1}.dat", this.Key.Name, c++);
                    } while (File.Exists(System.IO.Path.Combine(this.BaseDirectory, filename)));
                }
                // Stored through Set, so later loads of the entry reuse this name instead of
                // picking another.
                this.Path = filename;
            }
            
         }

       #region FILE PROCESSING
        
        public Stream OpenBlob(bool canCreate)
        {
            // A read-only index uses FileMode.Open, which throws if the file is missing; otherwise
            // a missing file is created and opened for read and write.
            return new FileStream(ResolveBlobPath(), 
                this.Container.Index.ReadOnly ? FileMode.Open : FileMode.OpenOrCreate,
                this.Container.Index.ReadOnly ? FileAccess.Read : FileAccess.ReadWrite
                );

        }

        private string ResolveBlobPath()
        {
            // An empty base directory falls back to the current directory. A Path that resolves
            // outside the base, such as "..\x.dat", throws UnauthorizedAccessException before any
            // file is opened.
            string baseDir = System.IO.Path.GetFullPath(String.IsNullOrEmpty(BaseDirectory) ? "." : BaseDirectory);
            string fullPath = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseDir, Path));
            string prefix = baseDir.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + System.IO.Path.DirectorySeparatorChar;
            if (!fullPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                throw new UnauthorizedAccessException(Path);
            return fullPath;
        }

        #endregion FILE PROCESSING
        
    }
}
