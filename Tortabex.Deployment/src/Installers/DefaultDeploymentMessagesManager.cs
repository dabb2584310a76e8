using System;
using Tortabex.Deployment.OSAL.IO;

namespace Tortabex.Deployment.Installers
{
    /// <summary>
    /// Abstraction de messages d'installateur
    /// </summary>
    public class DefaultDeploymentMessagesManager : IDeploymentMessagesManager
    {
        /// <summary>
        /// L'installation a rencontré un exception
        /// </summary>
        public virtual void InstallerException(Exception ex)
        {

        }

        /// <summary>
        /// L'avancement des travaux a changé.
        /// </summary>
        public virtual void ProgressStateChanged()
        {

        }

        /// <summary>
        /// L'installation a rencontré un exception ne permettant pas l'annulation de l'installation.
        /// </summary>
        public virtual void InstallerUnCancellableException(Exception ex)
        {

        }

        /// <summary>
        /// The default handlers do nothing. Derived classes override only the notifications they
        /// need to report.
        /// </summary>
        public virtual void OnCannotDeleteFile(DirectoryType directoryType, string target_file_name, Exception ex)
        {

        }

        public virtual void OnCannotRestoreFile(DirectoryType directoryType, string target_file_name, Exception ex)
        {

        }

        public virtual void OnCannotCreateBackupForFile(DirectoryType directoryType, string target_file_name, Exception ex)
        {

        }

        /// <summary>
        /// The flags are left untouched, so the caller reads back the handled and retry values it
        /// passed in.
        /// </summary>
        public virtual void OnCannotWriteFile(DirectoryType directoryType, string target_file_name, Exception ex, ref bool handled, ref bool retry)
        {

        }

        /// <summary>
        /// moveDelayed is left as the caller passed it, so the caller's own default decides whether
        /// the move is delayed.
        /// </summary>
        public virtual void OnMoveFileDelayedAttempt(DirectoryType directoryType, string target_file_name, Exception ex, ref bool moveDelayed)
        {

        }
    }
}
