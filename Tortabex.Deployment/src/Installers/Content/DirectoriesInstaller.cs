/*
 * Installs and removes the files and folders of one package directory on behalf of a sequencing
 * provider, sharing that provider's manager for progress, cancellation, rollback records and user
 * messages. The three Directory_* handlers split the work for one directory and object action. The
 * before step creates missing target folders on install. The process step writes or deletes each
 * file, keeping a backup of any file it overwrites. The after step deletes the folder itself on
 * removal, which assumes the process step has already removed its files. Folders created here are
 * logged on the component so RemoveCreatedPaths can delete them later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.IO;
using Tortabex.Deployment.Common;
using Tortabex.Deployment.Installers.Packages;
using Tortabex.Deployment.Package;
using Tortabex.Deployment.Package.Components;
using Tortabex.Deployment.Package.Directories;
using Tortabex.Deployment.Package.Installers.Medias;
using Tortabex.Deployment.OSAL;
using Tortabex.Deployment.OSAL.IO;
using Tortabex.Deployment.Package.Objects;
using Tortabex.Deployment.Package.Files;
using Tortabex.Deployment.Installers.RollBack.RollBackItems;
using Tortabex.Data.Common.Streams;
using Tortabex.Deployment.Package.Installers.Medias.Providers;
using Tortabex.Deployment.OSAL.IO.Compression;
using Tortabex.Deployment.Installers.Medias;
using Tortabex.Deployment.Installers.Sequencing;
using File = Tortabex.Deployment.Package.Files.File;

namespace Tortabex.Deployment.Installers.Content
{
    /// <summary>
    /// Classe installeur de données pour le contenu "Dossiers" d'un package
    /// </summary>
    public class DirectoriesInstaller
    {



        /// <summary>
        /// Obtient le package actuellement traitée
        /// </summary>
        public DeploymentInstallationPackage Package { get; private set; }

        /// <summary>
        /// Obtient l'objet de séquencement qui invoque cet installeur
        /// </summary>
        public SequencingProvider Sequencer { get; private set; }

        /// <summary>
        /// Initialise un nouvelle instances de la classe 
        /// </summary>
        public DirectoriesInstaller(SequencingProvider sequencer)
        {
            if (sequencer == null) throw new ArgumentNullException("sequencer");

            this.Sequencer = sequencer;
            // Package is captured once from the sequencer; later code reaches the manager through
            // both this.Package and Sequencer.Package, which start out as the same object.
            this.Package = Sequencer.Package;
        }



        /// <summary>
        /// Evénement avant action sur un dossier
        /// </summary>
        public bool Directory_BeforeAction(ProductInstallationPackage product, Component component_target, PackageDirectory directory, ObjectAction action)
        {
            // Ignore returns before tracing or touching progress, so ignored directories leave no
            // trace at all.
            if (action == ObjectAction.Ignore) return true;

            Trace.WriteLine(string.Format("Directory:{0}, Target:{1}, Action:{2}, Before", directory.Name, product.ParsePath(directory.TargetPath), action));

            // The progress display is given the resolved target path, not the raw TargetPath.
            this.Sequencer.Package.Manager.ProgressState.SetStateItem(product.ParsePath(directory.TargetPath), DeploymentProgressSnapshootItem.actionDescription); //progression

            // Only Install does work here; Delete and Default fall through to true.
            // CreateDirectory either returns true or throws, so this branch never returns false in
            // practice.
            if (action == ObjectAction.Install)
                //Création du dossier
                if (CreateDirectory(product, directory))
                    return true;
                else return false;

            return true;
        }


        /// <summary>
        /// Evénement action sur un dossier
        /// </summary>
        public bool Directory_ProcessAction(ProductInstallationPackage product, Component component_target, PackageDirectory directory, ObjectAction action)
        {
            Trace.WriteLine(string.Format("Directory:{0}, Target:{1}, Action:{2}, Execute", directory.Name, product.ParsePath(directory.TargetPath), action));

            switch (action)
            {
                // Default breaks out to the NotSupportedException below, as does any enum value
                // not listed.
                case ObjectAction.Default: break;
                case ObjectAction.Ignore: return true;
                case ObjectAction.Delete: return Directory_ProcessDelete(product, component_target, directory);
                case ObjectAction.Install: return Directory_ProcessInstall(product, component_target, directory);
            }

            throw new NotSupportedException(action.ToString());
        }


        /// <summary>
        /// Evénement après action sur dossier
        /// </summary>
        public bool Directory_AfterAction(ProductInstallationPackage product, Component component_target, PackageDirectory directory, ObjectAction action)
        {
            Trace.WriteLine(string.Format("Directory:{0}, Target:{1}, Action:{2}, After", directory.Name, product.ParsePath(directory.TargetPath), action));

            if (action == ObjectAction.Ignore) return true;

            if (action == ObjectAction.Delete)
            {
                // InstallCount is raised only when CreateDirectory actually had to create the
                // target folder, so a folder that already existed before install has a count of 0
                // and is left in place.
                if (directory.InstallCount <= 0) {
                    Trace.WriteLine("Delete Ignored, because not installed");
                    return true; //ignore, because was not installed
                }
                else {
                    var element = new SystemPathItem(directory.DirectoryType, product.ParsePath(directory.TargetPath));
                    // The Contains check relies on SystemPathItem equality to keep the component
                    // log free of duplicates.
                    if(!component_target.SystemPathsLogs.Contains(element)) component_target.SystemPathsLogs.Add(element);
                    }
            }


            switch (action)
            {
                // Ignore cannot get here because it returned earlier; Default reaches this switch
                // and throws.
                case ObjectAction.Ignore: throw new InvalidOperationException("Impossible. Directory_AfterAction:Ignore");
                case ObjectAction.Default: throw new InvalidOperationException("Impossible. Directory_AfterAction:Default");
                case ObjectAction.Install: return true;
                case ObjectAction.Delete:
                    // The folder is deleted, its install count lowered, and a
                    // RollBack_DirectoryDelete recorded with the rollback provider, all in that
                    // order.
                    OSALProvider.PlatformProvider.DirectoriesProvider.DeleteDirectory(new SystemPathItem(directory.DirectoryType, product.ParsePath(directory.TargetPath)));
                    directory.InstallCount--; //enregistrement historique installation
                    this.Sequencer.Package.Manager.RollBackProvider.RecordAction(new RollBack_DirectoryDelete(new SystemPathItem(directory.DirectoryType, product.ParsePath(directory.TargetPath))));
                    return true;
            }

            // Reached only for enum values the switch does not list.
            return true;
        }





        /// <summary>
        /// Obtient le chemin cible en intégrant le nom du fichier
        /// </summary>
        public string GetTargetPathForFile(File file)
        {
            var dir = file.FilesContainer.Directory;
            // The path is joined but not passed through ParsePath. For example, TargetPath "X" and
            // FinalTargetName "a.dll" give "X\a.dll" when the platform separator is a backslash.
            return CombinePaths(dir.DirectoryType, dir.TargetPath, file.FinalTargetName);
        }





        private bool Directory_ProcessDelete(ProductInstallationPackage product, Component component_target, PackageDirectory directory)
        {
            // If the rollback provider's NotifyNonCompatibleAction returns false, no file is
            // touched and the delete step reports failure.
            if (!this.Sequencer.Package.Manager.RollBackProvider.NotifyNonCompatibleAction()) return false;

            // The root path is parsed once; each combined file path is parsed again below.
            string root_path = product.ParsePath(directory.TargetPath);


            foreach (var file in directory.Files.Items)
            {
                // On cancel the loop stops and the method returns false below.
                if (this.Sequencer.Package.Manager.CancelProvider.CancelPending)
                {
                    break;
                }

                var file_path = product.ParsePath(CombinePaths(directory.DirectoryType, root_path, file.FinalTargetName));

                Trace.WriteLine(string.Format("File:{0}, Target:{1}, Delete", file.Name, file_path));

                // The before-delete custom action runs even if the deletion that follows fails.
                product.ExecuteCustomAction(file.Events.CustomActionId_BeforeDelete, ObjectAction.Delete, component_target, file);

                // Set when the file could not be deleted now but its removal was scheduled; it
                // blocks the direct restore of the backup below.
                bool delete_is_delayed = false;
                try
                {
                    OSALProvider.PlatformProvider.SpecialIOProvider.DeleteFile(directory.DirectoryType, file_path, file.PropertiesKey);
                }
                catch (Exception error)
                {
                    Trace.WriteLine(string.Format("Cannot Delete File :\n{0}", error));

                    // A delayed move with a null destination is used to schedule the removal of
                    // the locked file.
                    if (OSALProvider.PlatformProvider.SpecialIOProvider.CanMoveFileDelayed(directory.DirectoryType, file_path))
                    {
                        //Programmation d'une suppression différée du fichier
                        if (OSALProvider.PlatformProvider.SpecialIOProvider.MoveFileDelayed(directory.DirectoryType, file_path, null))
                        {
                            delete_is_delayed = true;
                            Trace.WriteLine("Delayed Deletion scheduled");
                        }
                        else
                        {
                            Trace.WriteLine("Delayed Deletion scheduling failure");
                            // The error is reported and the loop goes on to the backup restore and
                            // the next file; it is not rethrown.
                            Package.Manager.MessagesManager.OnCannotDeleteFile(directory.DirectoryType, file_path, error);
                        }

                    }
                    else
                    {
                        Trace.WriteLine("MoveFileDelayed not supported");
                        // Same report as a failed scheduling; the file stays in place.
                        Package.Manager.MessagesManager.OnCannotDeleteFile(directory.DirectoryType, file_path, error);
                    }


                }


                // A backup taken when this file overwrote an existing one during install is
                // written back over the path.
                if (file.HasBackup)
                {
                    Trace.WriteLine("Backup data found, restoring ...");

                    //restitution du backup
                    BackupDataObject backup = file.Backup;
                    try
                    {
                        // Throwing sends control into the catch, so a pending deletion is answered
                        // with the temp-file route instead of a direct write.
                        if (delete_is_delayed)
                        {
                            //Cannot restore data after file deletion
                            throw new DeletionDelayedException();
                        }

                        // Rewinding lets the backup stream be read from its start even if it was
                        // read before.
                        backup.Content.Position = 0;
                        OSALProvider.PlatformProvider.SpecialIOProvider.WriteFile(directory.DirectoryType, file_path, backup.Attributes, file.PropertiesKey, backup.Content, backup.PropertiesKey,  CompressionType.NoCompression);
                    }
                    catch (Exception error)
                    {
                        Trace.WriteLine(string.Format("Backup restore failure :\n{0}", error));
                        //la restitution a échouée

                        //essai via fichier temporaire, si possible
                        if (directory.DirectoryType == DirectoryType.FileSystem && OSALProvider.PlatformProvider.SpecialIOProvider.CanMoveFileDelayed(directory.DirectoryType, file_path))
                        {
                            // The temp file name embeds the product GUID.
                            var temp_file = TemporaryStream.GenerateTempFileName(Path.Combine(TemporaryStream.TempDirectoryName, string.Format("RestoreFileStorage.{0}.File", product.ProductGuid)));
                            backup.Content.Position = 0;

                            OSALProvider.PlatformProvider.SpecialIOProvider.WriteFile(DirectoryType.FileSystem, temp_file, backup.Attributes, file.PropertiesKey, backup.Content, backup.PropertiesKey, CompressionType.NoCompression);

                            if (OSALProvider.PlatformProvider.SpecialIOProvider.MoveFileDelayed(directory.DirectoryType, temp_file, file_path))
                            {
                                Trace.WriteLine(string.Format("Delayed Move from {0} scheduled", temp_file));
                            }
                            else
                            {
                                // The temp file's attributes are reset to Normal before deletion,
                                // so a read-only attribute copied from the backup does not block
                                // removal.
                                Trace.WriteLine("Delayed Move from {0} scheduling failure, not supported");
                                (new FileInfo(temp_file) { Attributes = FileAttributes.Normal }).Delete();

                                this.Package.Manager.MessagesManager.OnCannotRestoreFile(directory.DirectoryType, file_path, error);
                            }


                        }
                        else
                            this.Package.Manager.MessagesManager.OnCannotRestoreFile(directory.DirectoryType, file_path, error);
                    }
                }

                product.ExecuteCustomAction(file.Events.CustomActionId_AfterDelete, ObjectAction.Delete, component_target, file);

                // Progress advances by one per file, whether or not its deletion or restore
                // succeeded.
                this.Package.Manager.ProgressState.IncProgress(1);
            }

            // A cancel seen at any point, even after the last file, makes the step return false.
            return !Sequencer.Package.Manager.CancelProvider.CancelPending;
        }







        private bool Directory_ProcessInstall(ProductInstallationPackage product, Component component_target, PackageDirectory directory)
        {
            string root_path = product.ParsePath(directory.TargetPath);


            foreach (var file in directory.Files.Items)
            {
                // On cancel the loop stops and the return value below becomes false.
                if (this.Sequencer.Package.Manager.CancelProvider.CancelPending)
                {
                    break;
                }


                var file_path = product.ParsePath(CombinePaths(directory.DirectoryType, root_path, file.FinalTargetName));

                Trace.WriteLine(string.Format("File:{0}, Target:{1}, Install", file.Name, file_path));

                // The before-install custom action runs before the existing-file check and backup.
                product.ExecuteCustomAction(file.Events.CustomActionId_BeforeInstall, ObjectAction.Install, component_target, file);

                Sequencer.Package.Manager.ProgressState.SetStateItem(file_path, DeploymentProgressSnapshootItem.actionDescription); //progression

                #region backup

                SystemPathItem realfilepath = new SystemPathItem(directory.DirectoryType, file_path);
                // A backup is taken only when a file already exists at the target and the file has
                // no backup yet, so a repeated install keeps the first backup rather than
                // overwriting it with installed content.
                if (OSALProvider.PlatformProvider.DirectoriesProvider.FileExists(realfilepath))
                {
                    Trace.WriteLine("Existing file found");

                    //s'il y a déjà un fichier source, on fait une backup
                    if (!file.HasBackup)
                    {
                        Trace.WriteLine("Creating Backup");

                        //make backup
                        var backup = file.GetOrCreateBackup();
                        var attr = backup.Attributes;

                        try
                        {
                            // CreateBackup returns the original attributes through attr, which are
                            // stored on the backup for use when restoring.
                            OSALProvider.PlatformProvider.SpecialIOProvider.CreateBackup(directory.DirectoryType, file_path, out attr, file.PropertiesKey, backup.Content, backup.PropertiesKey, CompressionType.NoCompression);
                            backup.Attributes = attr;
                        }
                        catch (Exception error)
                        {
                            Trace.WriteLine(string.Format("Create backup failure :\n{0}", error));

                            //annule requete de backup
                            backup.Delete();

                            // The failure is reported but install continues, so the existing file
                            // is then overwritten without a backup.
                            Package.Manager.MessagesManager.OnCannotCreateBackupForFile(directory.DirectoryType, file_path, error);
                        }
                    }
                    else
                    {
                        Trace.WriteLine("Existing Backup found");
                    }

                }

                #endregion

                //Load content
                var source_mode = ProductSourceMode.AlwaysOutLocal;
                // Embedded media are loaded with AlwaysInLocal, others with AlwaysOutLocal.
                if (product.MediasLoader.IsMediaEmbedded(file.Data.MediaId)) source_mode = ProductSourceMode.AlwaysInLocal;

                var ar = file.Data;
                var media_file = product.MediasLoader.LoadMedia(ar.MediaId, source_mode, false);
                // A missing media aborts the whole directory install; the message gives the media
                // id and the component-qualified path of the file.
                if (media_file == null) throw new InvalidDataException(string.Format("MediaNotFound Id:{0} FileRef:{1}\\{2}", ar.MediaId, directory.ComponentQualifiedFullPackagePath, file.Name));


                var file_data = media_file.Instance[ar.ElementId, false];



                //gestion du fichier d'installation
                using (Stream data_stream = file_data.OpenBlob(false))
                {
                    // One stream is opened per file and disposed after the write, including any
                    // retries inside the called method.
                    Directory_ProcessInstall_ManagedFileInstall(product, directory, file, file_path, media_file, file_data, data_stream);
                }


                // The file-create rollback entry is recorded whenever the write method returns
                // normally, which includes the case where the user chose to ignore a write error.
                Sequencer.Package.Manager.RollBackProvider.RecordAction(new RollBack_FileCreate(new SystemPathItem(directory.DirectoryType, file_path), file.PropertiesKey));

                this.Package.Manager.ProgressState.IncProgress(1);

                product.ExecuteCustomAction(file.Events.CustomActionId_AfterInstall, ObjectAction.Install, component_target, file);
            }

            // As for delete, a pending cancel makes the step return false.
            return !Sequencer.Package.Manager.CancelProvider.CancelPending;
        }



        private void Directory_ProcessInstall_ManagedFileInstall(ProductInstallationPackage product, PackageDirectory directory, File file, string target_file_name, MediaLoaderItem file_media, IMediaContentItem file_data, Stream data_stream) 
        {
            // The loop repeats only while the message handler asks for a retry; success, a
            // scheduled delayed move, or an ignored error all end it.
            bool allow_retry = false;
            do
            {
                try
                {
                    // Each attempt rewinds the source stream, since a failed write may have
                    // consumed part of it.
                    data_stream.Position = 0;

                    // Called before each write attempt, including retries.
                    product.RefreshVariablesSpecialPathsSlim();

                    OSALProvider.PlatformProvider.SpecialIOProvider.WriteFile(directory.DirectoryType, target_file_name, file.Attributes, file.PropertiesKey, data_stream, file_data.PropertiesKey, file_media.Informations.CompressionType);

                    // A successful write ends the loop.
                    allow_retry = false;

                }
                catch (Exception error)
                {
                    Trace.WriteLine(string.Format("WriteFile failure :\n{0}", error));


                    // The detour through a temporary file and a delayed move is offered only for
                    // FileSystem targets where the platform supports delayed moves.
                    if (directory.DirectoryType == DirectoryType.FileSystem && OSALProvider.PlatformProvider.SpecialIOProvider.CanMoveFileDelayed(directory.DirectoryType, target_file_name))
                    {
                        Trace.WriteLine("MoveFileDelayed supported");

                        bool move_delayed = true;
                        // move_delayed starts as true; the messages manager can set it to false by
                        // reference to decline the detour.
                        Package.Manager.MessagesManager.OnMoveFileDelayedAttempt(directory.DirectoryType, target_file_name, error, ref move_delayed);

                        if (move_delayed)
                        {
                            //Fichier en cours d'utilisation, on détourne l'installation et on pose une demande 
                            //de déplacement différée au démarrage du système

                            var temp_file = TemporaryStream.GenerateTempFileName(Path.Combine(TemporaryStream.TempDirectoryName, string.Format("WriteFileStorage.{0}.File", product.ProductGuid)));
                            data_stream.Position = 0;

                            // The temp copy is written with the media's compression type, just
                            // like the normal write.
                            OSALProvider.PlatformProvider.SpecialIOProvider.WriteFile(DirectoryType.FileSystem, temp_file, file.Attributes, file.PropertiesKey, data_stream, file_data.PropertiesKey, file_media.Informations.CompressionType);

                            if (OSALProvider.PlatformProvider.SpecialIOProvider.MoveFileDelayed(directory.DirectoryType, temp_file, target_file_name))
                            {
                                Trace.WriteLine(string.Format("Delayed Move from {0} scheduled", temp_file));
                                // Leaving the do-while here counts as success; the real file is
                                // replaced later by the scheduled move.
                                break; //sucess
                            }
                            else
                            {
                                // If scheduling fails, the temp file is removed and control falls
                                // through to the write-error handler.
                                Trace.WriteLine("Delayed Move from {0} scheduling failure, not supported");
                                (new FileInfo(temp_file) { Attributes = FileAttributes.Normal }).Delete();
                            }

                        }
                        else
                            Trace.WriteLine("MoveFileDelayed aborted by UI");

                    }
                    else Trace.WriteLine("MoveFileDelayed not supported");

                    allow_retry = false;
                    bool retried = false;
                    // The handler reports by reference whether it handled the error (retried) and
                    // whether another attempt should be made (allow_retry).
                    Package.Manager.MessagesManager.OnCannotWriteFile(directory.DirectoryType, target_file_name, error, ref retried, ref allow_retry);

                    if (!retried)
                    {
                        Trace.WriteLine("Not handled");
                        // An unhandled error is wrapped in an IOException that keeps the original
                        // as its inner exception, which aborts the install of the remaining files.
                        throw new IOException(string.Format("Impossible d'écrire le fichier {0}", target_file_name), error);
                    }

                    // retried true with allow_retry false means the error is ignored, and the
                    // method returns as if the write had succeeded.
                    if (allow_retry)
                        Trace.WriteLine("Retry ...");
                    else
                        Trace.WriteLine("No retry, error ignored");

                }
            }
            while (allow_retry);
        }







        private string CombinePaths(DirectoryType dirType, params string[] args)
        {
            // Null or empty input gives an empty string, and a single argument is returned
            // unchanged.
            if (args == null || args.Length < 1) return string.Empty;

            StringBuilder sb = new StringBuilder(16);

            sb.Append(args[0]);

            for (int i = 1; i < args.Length; i++)
            {
                // The separator depends on the directory type. For example, ("C:\App", "bin") with
                // a backslash separator gives "C:\App\bin"; nothing is trimmed, so the parts are
                // joined exactly as given.
                sb.Append(OSALProvider.PlatformProvider.DirectoriesProvider.GetDirectorySeparator(dirType));
                sb.Append(args[i]);
            }

            return sb.ToString();
        }






        /// <summary>
        /// Crée l'ensemble des dossiers nécessaires à la création du dossier cible
        /// </summary>
        private bool CreateDirectory(ProductInstallationPackage product, PackageDirectory directory)
        {
            if (directory == null) throw new ArgumentNullException("directory");

            string dir_path = product.ParsePath(directory.TargetPath);
            DirectoryType dirtype = directory.DirectoryType;

            // Nothing happens if the full target already exists, and InstallCount stays unchanged.
            if (!OSALProvider.PlatformProvider.DirectoriesProvider.DirectoryExists(new SystemPathItem(dirtype, dir_path)))
            {
                var dir_parts = OSALProvider.PlatformProvider.DirectoriesProvider.SplitPath(dir_path, directory.DirectoryType);

                var component = directory.Component;

                //itération de chaque dossier de la chaine
                if (dir_parts == null || dir_parts.Length < 1) throw new InvalidPathSyntaxException(string.Format("Le dossier '{0}' a un chemin vide", directory.ComponentQualifiedFullPackagePath));

                // The first part is used as the root and is never checked or created itself.
                string currentdir = dir_parts[0];

                // Prefixes are built one part at a time. For example, parts "C:", "A", "B" check
                // "C:\A" and then "C:\A\B", creating each one that is missing.
                for (int i = 1; i < dir_parts.Length; i++)
                {
                    currentdir += OSALProvider.PlatformProvider.DirectoriesProvider.GetDirectorySeparator(dirtype) + dir_parts[i];
                    SystemPathItem currentdir_path = new SystemPathItem(dirtype, currentdir);

                    if (!OSALProvider.PlatformProvider.DirectoriesProvider.DirectoryExists(currentdir_path)) //on ne crée que les dossiers inexistants
                    {
                        Trace.WriteLine(string.Format("CreateDirectory, Type:{0}, Path:{1}", currentdir_path.PathType, currentdir_path.TargetPath));

                        if (OSALProvider.PlatformProvider.DirectoriesProvider.CreateDirectory(currentdir_path))
                        {
                            // Only folders created here are logged and recorded for rollback, so
                            // pre-existing parents are never deleted later by RemoveCreatedPaths.
                            component.SystemPathsLogs.Add(currentdir_path);
                            this.Sequencer.Package.Manager.RollBackProvider.RecordAction(new RollBack_DirectoryCreate(currentdir_path));
                        }
                        else
                            throw new IOException(string.Format("Impossible de créer le dossier '{0}' à la destination '{1}'", directory.ComponentQualifiedFullPackagePath, currentdir_path));
                    }
                }

                //save install count
                directory.InstallCount += 1;
            }

            // Every failure throws, so this is the only value returned.
            return true;
        }






        /// <summary>
        /// Supprime les dossiers créée
        /// </summary>
        public void RemoveCreatedPaths(Component component)
        {
            if (component == null) throw new ArgumentNullException("component");

            // The log is copied so it can be cleared and rebuilt after the deletion pass.
            List<SystemPathItem> pathlist = new List<SystemPathItem>();
            foreach (var path in component.SystemPathsLogs)
                pathlist.Add(path);

            pathlist.Sort();
            // Entries are tried in descending order of SystemPathItem's own comparison.
            pathlist.Reverse();

            // The index advances only on failure, because a successful RemoveAt shifts the next
            // entry into position i.
            for (int i = 0; i < pathlist.Count; )
            {
                var path = pathlist[i];
                Trace.WriteLine(string.Format("DeleteDirectory, Type:{0}, Path:{1}", path.PathType, path.TargetPath));

                // supression du dossier
                if (OSALProvider.PlatformProvider.DirectoriesProvider.DeleteDirectory(path))
                    pathlist.RemoveAt(i);
                else
                    i++;
            }

            // Only paths whose deletion failed are written back to the log, so a later call can
            // try them again.
            component.SystemPathsLogs.Clear();

            for (int i = 0; i < pathlist.Count; i++)
                component.SystemPathsLogs.Add(pathlist[i]);
        }

    }
}
