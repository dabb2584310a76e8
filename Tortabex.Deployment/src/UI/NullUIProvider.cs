/*
 * Runs an installation with no user interface. Initialize stores the setup manager, PrepareWizard
 * records the wizard mode, and RunWizard hands control to the manager's default execution and
 * returns its success flag. The calls must come in that order. Installer exceptions are written
 * only to trace output.
 */
using System;
using System.Diagnostics;
using Tortabex.Deployment.Assistant;
using Tortabex.Deployment.Installers;

namespace Tortabex.Deployment.UI
{
    /// <summary>
    /// Provider vide qui ne montre aucune interface utilisateur et
    /// ne réalise aucune action.
    /// </summary>
    public class NullUIProvider : DefaultDeploymentMessagesManager, IWizardUIProvider
    {
        public virtual SetupManager Manager { get; protected set; }
        public virtual WizardMode? CurrentMode { get; protected set; }

        public virtual void Initialize(SetupManager manager)
        {
            if (manager == null) throw new ArgumentNullException("manager");

            Manager = manager;
        }

        public virtual void UnInitialize()
        {
            Manager = null;
        }

        public virtual void PrepareWizard(WizardMode mode)
        {
            CurrentMode = mode;
        }

        public virtual bool RunWizard()
        {
            // Manager must already have been set by Initialize, because it is used below without a
            // null check.
            if (CurrentMode == null) throw new InvalidOperationException("PrepareWizard doit être appellé avant RunWizard");

            bool result = false;

            // The callback copies e.Success into result. If the callback has not run by the time
            // DefaultExecute returns, RunWizard returns false.
            Manager.DefaultExecute(false, (sender, e) =>
            {
                result = e.Success;
            });
            return result;
        }

        public override void InstallerException(Exception ex)
        {
            Trace.WriteLine(string.Format("InstallerException:{0}", ex));
        }

        public override void ProgressStateChanged()
        {
            
        }

        public override void InstallerUnCancellableException(Exception ex)
        {
            Trace.WriteLine(string.Format("InstallerUnCancellableException:{0}", ex));
        }
    }
}
