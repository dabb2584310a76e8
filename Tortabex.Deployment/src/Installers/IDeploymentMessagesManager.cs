using System;
using Tortabex.Deployment.OSAL.IO;

namespace Tortabex.Deployment.Installers
{
  /// <summary>
  /// Fournit une interfãce d'échange en vue d'informer sur la présence d'informations de sortie
  /// </summary>
  public interface IDeploymentMessagesManager
  {
    /// <summary>
    /// Déclanchée en cas d'erreur du processus d'installation
    /// </summary>
    /// <param name="ex">Exception ayant provoqué l'erreur</param>
    void InstallerException(Exception ex);    

    /// <summary>
    /// Lever cet évènement lorsqu'on est en mesure d'interroger l'état d'avancement
    /// </summary>
    void ProgressStateChanged();

    /// <summary>
    /// Sent when an uncancelled exceptions has occured
    /// </summary>
    /// <param name="ex">The non cancellable exception</param>
    void InstallerUnCancellableException(Exception ex);

    /// <summary>
    /// Informs about the non deleted target file name
    /// </summary>
    /// <param name="target_file_name">Target file name</param>
    /// <param name="ex">exception that had caused the failure</param>
    void OnCannotDeleteFile(DirectoryType directoryType, string target_file_name, Exception ex);

    /// <summary>
    /// Informs about the non restored target file name
    /// </summary>
    /// <param name="target_file_name">Target file name</param>
    /// <param name="ex">exception that had caused the failure</param>
    void OnCannotRestoreFile(DirectoryType directoryType, string target_file_name, Exception ex);


    /// <summary>
    /// Informs that cannot create backup file for the specified file
    /// </summary>
    /// <param name="target_file_name"></param>
    /// <param name="ex"></param>
    void OnCannotCreateBackupForFile(DirectoryType directoryType, string target_file_name, Exception ex);

    /// <summary>
    /// Informs that occurs a delayed write attempt for the specified file
    /// </summary>
    /// <param name="target_file_name"></param>
    /// <param name="ex"></param>
    void OnCannotWriteFile(DirectoryType directoryType, string target_file_name,Exception ex, ref bool handled, ref bool retry);

    /// <summary>
    /// Informs that the file denoted by target_file_name cannot be deleted but used and will simply be moved after reboot
    /// </summary>
    /// <param name="directoryType">Type of the current directory</param>
    /// <param name="target_file_name">Name of the target file, path, and extension</param>
    /// <param name="ex">The exception that described the problem</param>
    /// <param name="moveDelayed">Initialized to True when the callback function must move deleted file after reboot</param>
    void OnMoveFileDelayedAttempt(DirectoryType directoryType, string target_file_name, Exception ex, ref bool moveDelayed);


  }
}
