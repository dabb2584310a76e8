/*
 * Keeps several versions of a runtime side by side under one base directory, chosen by access
 * mode, and loads one of them into the current process. Each installed version is recorded by an
 * XML manifest named after the version with the .xsdrv extension. The list of installed versions
 * is rebuilt from those manifest names on every query, so an instance holds no state beyond its
 * mode and base directory. InstallAsVersion copies files into a new folder, writes the manifest
 * last and removes what it wrote if anything fails. Load and LoadExact read a manifest back, check
 * recorded sizes and load the assemblies; Delete removes the manifest first, then the files and
 * the folder.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Tortabex.Deployment.RuntimeManager.Exceptions;
using Tortabex.Deployment.RuntimeManager.Helpers;
using Tortabex.Deployment.RuntimeManager.Xml;
using System.Reflection;
using System.IO;

namespace Tortabex.Deployment.RuntimeManager
{
    /// <summary>
    /// Selects the root the base directory is built on: Administrator uses the system directory,
    /// LimitedUser the current user's application data folder.
    /// </summary>
    public enum RuntimeAccessMode
    {
        LimitedUser = 0,
        Administrator = 1,
    }

    public sealed class DeploymentRuntimeManager
    {
        private RuntimeAccessMode mode;
        private string baseDirectory;

        /// <summary>
        /// Extension of the per-version manifest files; the part of the file name before it must
        /// parse as a Version for the file to be listed.
        /// </summary>
        private const string xmlDriverExtention = ".xsdrv";

        /// <summary>
        /// The constructor is private, so instances are made here. The base directory is computed
        /// once and kept for the life of the instance.
        /// </summary>
        public static DeploymentRuntimeManager GetManager(bool asAdmin)
        {
            return new DeploymentRuntimeManager(asAdmin ? RuntimeAccessMode.Administrator : RuntimeAccessMode.LimitedUser);
        }

        public RuntimeAccessMode Mode
        {
            get { return mode; }
            private set { mode = value; }
        }

        private string BaseDirectory
        {
            get { return baseDirectory; }
            set { baseDirectory = value; }
        }

        private DeploymentRuntimeManager(RuntimeAccessMode mode)
        {
            // Rejects values cast from other integers, e.g. (RuntimeAccessMode)2, which the enum
            // type itself does not prevent.
            if (!(mode == RuntimeAccessMode.Administrator || mode == RuntimeAccessMode.LimitedUser)) throw new NotSupportedException(mode.ToString());

            this.Mode = mode;
            this.BaseDirectory = RuntimeBaseDirectoryGenerator.GetBaseDirectory(mode == RuntimeAccessMode.Administrator);
        }





        private List<Version> LoadVersionsList()
        {
            List<Version> ret = new List<Version>();

            if (Directory.Exists(BaseDirectory))
            {
                foreach (string file in Directory.GetFiles(BaseDirectory, "*" + xmlDriverExtention))
                {
                    Version ver;
                    try
                    {
                        ver = new Version(Path.GetFileNameWithoutExtension(file));
                        ret.Add(ver);
                    }
                    catch
                    {

                    }
                }
            }

            return ret;
        }

        private string GetDriverPath(Version ver)
        {
            if (ver == null) throw new ArgumentNullException("ver");
            return Path.Combine(BaseDirectory, ver.ToString() + DeploymentRuntimeManager.xmlDriverExtention);
        }

        /// <summary>
        /// On any failure, such as a missing file or bad XML, the exception is traced and null is
        /// returned instead of thrown. DTD processing is prohibited and no resolver is set, so the
        /// reader fetches no external entities.
        /// </summary>
        private XmlDeploymentRuntime LoadDriverInfo(Version ver)
        {
            try
            {
                using (FileStream fs = new FileStream(GetDriverPath(ver), FileMode.Open, FileAccess.Read))
                using (XmlReader reader = XmlReader.Create(fs, new XmlReaderSettings() { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    return (XmlDeploymentRuntime)XmlDeploymentRuntime.Serializer.Deserialize(reader);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
                return null;
            }
        }

        /// <summary>
        /// FileMode.Create truncates an existing file, so the same call writes a new manifest or
        /// replaces an updated one.
        /// </summary>
        private void SaveDriverInfo(Version ver, XmlDeploymentRuntime info)
        {
            if (info == null) throw new ArgumentNullException("info");
            using (FileStream fs = new FileStream(GetDriverPath(ver), FileMode.Create))
            {
                XmlDeploymentRuntime.Serializer.Serialize(fs, info);
            }
        }


        /// <summary>
        /// Copy le loader dans le répertoire de base s'il ne s'y trouve pas
        /// </summary>
        private void InstallLoader()
        {
            if (!Directory.Exists(BaseDirectory)) Directory.CreateDirectory(BaseDirectory);
            // The copy is named after this assembly's version, e.g. 2.0.0.0.loader.dll, so copies
            // from different manager versions sit side by side and an existing copy is not
            // overwritten.
            string loaderFileName = GetType().Assembly.GetName().Version.ToString() + ".loader.dll";
            string loaderFileNameInBase = Path.Combine(BaseDirectory, loaderFileName);
            string loaderPdbInBase = Path.ChangeExtension(loaderFileNameInBase, ".pdb");
            string loaderPath = GetType().Assembly.Location;
            string loaderPdb = Path.ChangeExtension(loaderPath, ".pdb");
            if (!File.Exists(loaderFileNameInBase))
            {
                File.Copy(loaderPath, loaderFileNameInBase);
            }
            // The symbol file is copied only when one sits next to the running assembly; if there
            // is none, nothing is copied and no error is raised.
            if (!File.Exists(loaderPdbInBase) && File.Exists(loaderPdb))
            {
                File.Copy(loaderPdb, loaderPdbInBase);
            }
        }



        // Méthodes et propriétés conceptuelles 

        /// <summary>
        /// Retourne un tableau des versions de runtimes installées
        /// </summary>
        public Version[] InstalledVersions
        {
            get
            {
                if (!Directory.Exists(BaseDirectory)) return new Version[] { };
                return LoadVersionsList().ToArray();
            }
        }

        /// <summary>
        /// Installe une nouvelle version du runtime en utilisant le contenu de content comme version courante
        /// </summary>
        /// <param name="content"></param>
        public void Install(FileInfo[] content)
        {
            // Installs under this manager assembly's version. Calling Install again with the same
            // build can therefore only add symbol files, as InstallAsVersion handles.
            InstallAsVersion(content, CurrentRuntimeVersion);
        }

        public static Version CurrentRuntimeVersion
        {
            get
            {
                return typeof(DeploymentRuntimeManager).Assembly.GetName().Version;
            }
        }


        /// <summary>
        /// Installe le contenu de content sous la version spécifiée (mise à jour si preview builds)
        /// </summary>
        /// <param name="content"></param>
        /// <param name="version"></param>
        public void InstallAsVersion(FileInfo[] content, Version version)
        {
            if (version == null) throw new ArgumentNullException("version");
            if (content == null) throw new ArgumentNullException("content");
            if (content.Length < 1) throw new ArgumentNullException("content is empty");
            // An installed version is never copied again; the only change made is adding .pdb
            // files to a runtime not yet marked Debug. If content has no .pdb, or the manifest is
            // already marked Debug, the call returns without changes.
            if (IsInstalled(version))
            {
                //ajouter les PDB
                bool pdbDetected = false;
                foreach (FileInfo file in content)
                {
                    if (file.Extension != null && file.Extension.Equals(".pdb", StringComparison.OrdinalIgnoreCase))
                    {
                        pdbDetected = true;
                        break;
                    }
                }

                if (pdbDetected)
                {
                    XmlDeploymentRuntime curRuntime = LoadDriverInfo(version);
                    // An unreadable manifest leaves nothing to add the symbol files to.
                    if (curRuntime == null) throw new InvalidRuntimeException(version.ToString());
                    if (!curRuntime.Debug)
                    {
                        foreach (FileInfo file in content)
                        {
                            if (file.Extension != null && file.Extension.Equals(".pdb", StringComparison.OrdinalIgnoreCase))
                            {
                                // Overwrite is false, so a .pdb of the same name already in the
                                // runtime folder makes CopyTo throw out of this method.
                                file.CopyTo(Path.Combine(curRuntime.RuntimeDirectory, file.Name), false);
                                curRuntime.Files.Add(new XmlDeploymentFile()
                                {
                                    AbsolutePath = Path.Combine(curRuntime.RuntimeDirectory, file.Name),
                                    Size = file.Length,
                                    Assembly = false
                                });
                            }
                        }
                        // Marking the runtime Debug keeps later calls from copying the symbol
                        // files again.
                        curRuntime.Debug = true;
                        SaveDriverInfo(version, curRuntime);
                    }
                }
            }
            else
            {

                // Puts a copy of this manager assembly in the base directory before the runtime
                // itself is copied.
                InstallLoader();
                if (!Directory.Exists(BaseDirectory)) Directory.CreateDirectory(BaseDirectory);


                // Paths created so far, so the catch block can undo a failed install.
                List<string> filesToDelete = new List<string>();
                List<string> directoriesToDelete = new List<string>();
                try
                {
                    // Copier la nouvelle runtime dans un nouveau répertoire
                    string destinationDirectory;
                    do
                    {
                        destinationDirectory = Path.Combine(BaseDirectory, version.ToString() + "_" + Guid.NewGuid().ToString());
                    } while (Directory.Exists(destinationDirectory));
                    Directory.CreateDirectory(destinationDirectory);
                    directoriesToDelete.Add(destinationDirectory);

                    XmlDeploymentRuntime curRuntime = new XmlDeploymentRuntime();
                    curRuntime.RuntimeDirectory = destinationDirectory;
                    curRuntime.Author = "Jane Example";
                    curRuntime.Company = "Copyright (c) Jane Example";
                    curRuntime.Debug = false;
                    curRuntime.Url = "http://runtime.example";
                    curRuntime.Version = version.ToString();
                    foreach (FileInfo file in content)
                    {
                        if (!curRuntime.Debug)
                        {
                            // A single .pdb anywhere in content marks the whole runtime as Debug;
                            // once it is set, the check is skipped.
                            if (file.Extension != null && file.Extension.Equals(".pdb", StringComparison.OrdinalIgnoreCase)) curRuntime.Debug = true;
                        }
                        // Recorded before the copy, so the rollback also removes a partly written file.
                        filesToDelete.Add(Path.Combine(destinationDirectory, file.Name));
                        // Overwrite is false: two content entries that share a file Name but come
                        // from different folders collide here and trigger the rollback.
                        file.CopyTo(Path.Combine(destinationDirectory, file.Name), false);
                        // Only .dll files are flagged as assemblies, so only those are loaded by
                        // LoadExact. Size keeps the source length for the check made there.
                        curRuntime.Files.Add(new XmlDeploymentFile()
                        {
                            AbsolutePath = Path.Combine(destinationDirectory, file.Name),
                            Size = file.Length,
                            Assembly = file.Extension != null && file.Extension.Equals(".dll", StringComparison.OrdinalIgnoreCase)
                        });
                    }

                    // The manifest is written last; a version only counts as installed once this
                    // file exists, so a partly written one is rolled back too.
                    filesToDelete.Add(GetDriverPath(version));
                    SaveDriverInfo(version, curRuntime);
                }
                catch (Exception ex)
                {
                    //Annulation
                    foreach (string file in filesToDelete)
                    {
                        try
                        {
                            File.Delete(file);
                        }
                        catch
                        {

                        }
                    }

                    // Directories are removed after their files and in reverse order of creation,
                    // because Directory.Delete without recursion removes only empty folders.
                    directoriesToDelete.Reverse();
                    foreach (string dir in directoriesToDelete)
                    {
                        try
                        {
                            Directory.Delete(dir);
                        }
                        catch
                        {

                        }
                    }
                    // Any failure reaches the caller as InvalidRuntimeException, with the original
                    // exception as its inner exception.
                    throw new InvalidRuntimeException(ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Retourne true si le runtime spécifié est déjà installé
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        public bool IsInstalled(Version version)
        {
            return LoadVersionsList().Contains(version);
        }

        /// <summary>
        /// Supprime la version spécifiée du runtime si elle est présente
        /// </summary>
        /// <param name="version"></param>
        public void Delete(Version version)
        {
            if (version == null) throw new ArgumentNullException("version");
            if (!IsInstalled(version)) throw new RuntimeNotFoundException(version.ToString());

            // The manifest is deleted first, so the version drops out of InstalledVersions even if
            // some of its files cannot be removed.
            XmlDeploymentRuntime xml = LoadDriverInfo(version);
            File.Delete(GetDriverPath(version));
            foreach (XmlDeploymentFile file in xml.Files)
            {
                try
                {
                    // A file that cannot be deleted is traced and skipped, and the remaining files
                    // are still attempted.
                    File.Delete(file.AbsolutePath);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex);
                }
            }
            try
            {
                // The delete is not recursive, so it succeeds only if every file in the folder was
                // removed.
                Directory.Delete(xml.RuntimeDirectory);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine(ex);
            }
        }


        //Servantes
        /// <summary>
        /// Charge le runtime spécifié en tant que runtime actuel, ou la dernière version installée
        /// </summary>
        /// <param name="preferedVersion"></param>
        public void Load(Version preferedVersion = null)
        {
            // Sorted, so the fallback picks the highest installed version whatever the order of
            // Directory.GetFiles.
            List<Version> versions = LoadVersionsList();
            versions.Sort();
            if (versions.Count < 1) throw new InvalidRuntimeException("Aucun runtime installé");
            // Example: with 1.0, 2.0 and 1.5 installed and preferedVersion 3.0, 3.0 is not found,
            // so 2.0, the last entry after sorting, is loaded.
            if (preferedVersion != null && versions.Contains(preferedVersion))
            {
                LoadExact(preferedVersion);
                return;
            }
            else
            {
                LoadExact(versions[versions.Count - 1]);
            }
        }

        /// <summary>
        /// Charge la version spécifiée ou lève une exception
        /// </summary>
        /// <param name="version"></param>
        public void LoadExact(Version version)
        {
            if (version == null) throw new ArgumentNullException("version");
            if (!IsInstalled(version)) throw new RuntimeNotFoundException(version.ToString());
            XmlDeploymentRuntime xml = LoadDriverInfo(version);
            foreach (XmlDeploymentFile file in xml.Files)
            {
                // Non-assembly entries, such as .pdb files, are neither checked nor loaded.
                if (file.Assembly)
                {
                    FileInfo fi = new FileInfo(file.AbsolutePath);
                    // A size mismatch, e.g. 40960 bytes recorded against 40448 found, stops
                    // loading at that file. Assemblies loaded before it stay loaded in the
                    // process.
                    if (fi.Length != file.Size) throw new InvalidRuntimeException(string.Format("La taille {0} enregistrée ne correspond pas à la taille trouvée {1} pour le fichier {2}", file.Size, fi.Length, file.AbsolutePath));
                    // Assembly.LoadFile loads the file from the exact path recorded in the
                    // manifest.
                    Assembly.LoadFile(file.AbsolutePath);
                }
            }
        }
    }
}
