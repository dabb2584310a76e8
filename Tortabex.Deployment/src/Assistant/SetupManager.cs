using System;
using System.Threading;
using System.IO;
using System.Text;
using Tortabex.Deployment.Installers;
using Tortabex.Deployment.UI;
using Tortabex.Deployment.Common.Exceptions;
using Tortabex.Deployment.Installers.Packages;
using Tortabex.Deployment.OSAL;
using Tortabex.Deployment.Package.Objects;
using Tortabex.Deployment.Package.Products;
using Tortabex.Deployment.Package.Medias;

namespace Tortabex.Deployment.Assistant
{
  /// <summary>
  /// Notification method of completion process
  /// </summary>
  public delegate void ProcessCompletionEventHandler(SetupManager sender, ProcessCompletionEventArgs e);

  /// <summary>
  /// Helper class to manage install a product
  /// </summary>
  public partial class SetupManager
  {
    /// <summary>
    /// Current ui
    /// </summary>
    public virtual IWizardUIProvider CurrentUI { get; protected set; } = null;

    /// <summary>
    /// Current deployment management helper
    /// </summary>
    public virtual DeploymentManager DeploymentManager { get; protected set; } = null;

    /// <summary>
    /// Main product guid
    /// </summary>
    public virtual Guid MainProductGuid { get => DeploymentManager.MainProductGuid; set => DeploymentManager.MainProductGuid = value; }
    /// <summary>
    /// Main product
    /// </summary>
    public virtual ProductInstallationPackage MainProduct { get; protected set; } = null;

    /// <summary>
    /// Main product name as defined by the variable DisplayedProductName if defined or MainProduct.DefaultProduct.ProductName otherwise
    /// </summary>
    public virtual string MainProductName { get; protected set; }
    /// <summary>
    /// Lock of the wrap request
    /// </summary>
    private object wrap_lock = new object();
    /// <summary>
    /// Thread Used to execute under thread
    /// </summary>
    private Thread ExecutionThread { get; set; } = null;

    /// <summary>
    /// An execution process is in progress
    /// </summary>
    private bool execution_in_progress = false;
    /// <summary>
    /// Last execution process operate under his proper thread
    /// </summary>
    private bool execution_in_seperate_thread = false;
    /// <summary>
    /// Launch process are suspended
    /// </summary>
    private bool execution_suspended = false;
    /// <summary>
    /// Eval to true when the manager has finalized his interior organization after that loaded packages source/destin
    /// </summary>
    private bool initialized = false;

    /// <summary>
    /// Operation mode of the wizard 
    /// </summary>
    public virtual WizardMode Mode { get; protected set; } = WizardMode.Install;

    /// <summary>
    /// Suspend operation process execution
    /// </summary>
    /// <returns>true if the current execution is suspended otherwise false</returns>
    public virtual bool Suspend()
    {
      // Takes the same lock as WrapExecutionFunction, so the in-progress and thread flags are read
      // together.
      lock (wrap_lock)
      {
        // Only a worker thread started by WrapExecutionFunction can be suspended. A synchronous
        // run returns false, because the caller's own thread is the one executing.
        if (execution_in_progress && execution_in_seperate_thread)
        {
          ExecutionThread.Suspend();
          execution_suspended = true;
          return true;
        }
        return false;
      }
    }

    /// <summary>
    /// Resume operation process execution
    /// </summary>
    /// <returns>true if the current execution is resumed otherwise false</returns>
    public virtual bool Resume()
    {
      lock (wrap_lock)
      {
        // Resumes only what Suspend marked. The flag is cleared first, so a second Resume returns
        // false.
        if (execution_suspended)
        {
          execution_suspended = false;
          ExecutionThread.Resume();
          return true;
        }
        return false;
      }

    }

    /// <summary>
    /// Runs action inline or on a new background thread, one operation at a time. A null action
    /// does nothing. Exceptions from the action go to CurrentUI and are not rethrown.
    /// </summary>
    protected virtual void WrapExecutionFunction(bool wrapInThread, ThreadStart action)
    {
      if (action != null)
      {
        //Waiting the output of an operation in progress
        lock (wrap_lock)
        {
          // Check and set share one lock, so two callers cannot both start. This throw is outside
          // the try below, so it reaches the caller.
          if (execution_in_progress)
            throw new InvalidOperationException("Une opération est déjà en cours d'exécution");

          execution_in_progress = true;
        }
        try
        {
          // With a thread, the call returns once the thread starts, and completion is known only
          // through the action itself.
          if (wrapInThread)
          {
            execution_in_seperate_thread = true;
            ThreadStart wrap = delegate
            {
              try
              {
                try
                {
                  action();
                }
                finally
                {
                  // Cleared in finally, so a failing action still lets the next operation start.
                  execution_in_progress = false;
                }
              }
              catch (Exception threadTrace)
              {
                // Reporting must not throw on the worker thread, where an unhandled exception ends
                // the process.
                try
                {
                  CurrentUI.InstallerException(threadTrace);
                }
                catch { }
              }
            };
            //set execution thread
            ExecutionThread = new Thread(wrap);
            ExecutionThread.Name = string.Format("SetupManager Execution Thread, {0} - {1}", DateTime.Now.ToShortDateString(), DateTime.Now.ToShortTimeString());
            // A background thread does not keep the process alive after the foreground threads
            // exit.
            ExecutionThread.IsBackground = true;
            //execute it
            ExecutionThread.Start();
          }
          else
          {

            execution_in_seperate_thread = false;
            try
            {
              action();
            }
            finally
            {
              execution_in_progress = false;
            }
          }
        }
        catch (Exception trace)
        {
          // Inline failures are reported to the UI instead of being rethrown to the caller.
          CurrentUI.InstallerException(trace);
        }
      }
    }


    /// <summary>
    /// Start the MainProduct Installation
    /// </summary>
    /// <param name="async">If true, the installation process is wrapped in bacground thread. otherwise between current thread</param>
    public virtual void InstallExecute(bool async = true, ProcessCompletionEventHandler completionHandler = null)
    {
      // An installed version is removed first. Cancel is disabled so the run cannot stop between
      // uninstall and install, and install runs only if the uninstall returned true.
      WrapExecutionFunction(async, 
        delegate {
          try
          {
            bool result = true;            
            if (MainProduct.InstalledProduct != null)
            {
              DeploymentManager.DisableCancel = true;
              result = DeploymentManager.UnInstallProduct(MainProductGuid);
            }
            if (result)
              result = DeploymentManager.InstallProduct(MainProductGuid, CurrentCulture);
            if (completionHandler != null)
              completionHandler(this, new ProcessCompletionEventArgs(result));
          }
          catch (Exception trace)
          {
            // The handler still receives false after an exception, once the UI has been told.
            CurrentUI.InstallerException(trace);
            if (completionHandler != null)
              completionHandler(this, new ProcessCompletionEventArgs(false));
          }
        }
      );
    }

    /// <summary>
    /// Start the uninstall process for the main product
    /// </summary>
    /// <param name="async"></param>
    /// <param name="completionHandler"></param>
    public virtual void UnInstallExecute(bool async = true, ProcessCompletionEventHandler completionHandler = null)
    {
      // Same reporting as InstallExecute: the result, or false on exception, goes to
      // completionHandler.
      WrapExecutionFunction(async,
        delegate {
          try
          {
            bool result = DeploymentManager.UnInstallProduct(MainProductGuid);
            if (completionHandler != null)
              completionHandler(this, new ProcessCompletionEventArgs(result));
          }
          catch (Exception trace)
          {
            CurrentUI.InstallerException(trace);
            if (completionHandler != null)
              completionHandler(this, new ProcessCompletionEventArgs(false));
          }
        }
      );
    }

    /// <summary>
    /// Start the new configuration process for the main product
    /// </summary>
    /// <param name="async"></param>
    /// <param name="completionHandler"></param>
    public virtual void ModifyInstallExecute(bool async = true, ProcessCompletionEventHandler completionHandler = null)
    {
      WrapExecutionFunction(async,
        delegate {
          try
          {
            bool result = DeploymentManager.ModifyInstallProduct(MainProductGuid);
            if (completionHandler != null)
              completionHandler(this, new ProcessCompletionEventArgs(result));
          }
          catch (Exception trace)
          {
            CurrentUI.InstallerException(trace);
            if (completionHandler != null)
              completionHandler(this, new ProcessCompletionEventArgs(false));
          }
        }
      );      
    }
    /// <summary>
    /// Start the re-install process of the actual installation of the main product
    /// </summary>
    /// <param name="async"></param>
    /// <param name="completionHandler"></param>
    public virtual void ReInstallExecute(bool async = true, ProcessCompletionEventHandler completionHandler = null)
    {
      WrapExecutionFunction(async,
        delegate {
          try
          {
            bool result = DeploymentManager.ReInstallproduct(MainProductGuid);
            if (completionHandler != null)
              completionHandler(this, new ProcessCompletionEventArgs(result));
          }
          catch (Exception trace)
          {
            CurrentUI.InstallerException(trace);
            if (completionHandler != null)
              completionHandler(this, new ProcessCompletionEventArgs(false));
          }
        }
      );
    }
    /// <summary>
    /// Start the update of the installed main product: the installation removes an older
    /// installed version first, then installs this one
    /// </summary>
    /// <param name="async"></param>
    /// <param name="completionHandler"></param>
    public virtual void UpdateExecute(bool async = true, ProcessCompletionEventHandler completionHandler = null)
    {
      InstallExecute(async, completionHandler);
    }
    /// <summary>
    /// Execute a specific process defined by the calling application about MainProduct Modification
    /// </summary>
    /// <param name="action">Target process</param>
    /// <param name="async">If true, the needed process is wrapped in seperate thread. otherwise in current thread</param>
    public virtual void CustomOperationExecute(CustomOperationMethod action, bool async = true, ProcessCompletionEventHandler completionHandler = null)
    {
      // A null action starts nothing, and completionHandler is not called.
      if (action != null)
      {
        WrapExecutionFunction(async,
          delegate {
            try
            {
              bool result = action();
              if (completionHandler != null)
                completionHandler(this, new ProcessCompletionEventArgs(result));
            }
            catch (Exception trace)
            {
              CurrentUI.InstallerException(trace);
              if (completionHandler != null)
                completionHandler(this, new ProcessCompletionEventArgs(false));
            }
          }
        );        
      }
    }

    /// <summary>
    /// Execution process deducted by the defaut wizard mode
    /// </summary>
    public virtual void DefaultExecute(bool async = true, ProcessCompletionEventHandler completionHandler = null)
    {
      // Mode is set during initialization. Update goes to UpdateExecute, and any other value
      // throws NotSupportedException.
      switch (Mode)
      {
        case WizardMode.Install:
          InstallExecute(async, completionHandler);
          break;
        case WizardMode.UnInstall:
          UnInstallExecute(async, completionHandler);
          break;
        case WizardMode.Update:
          UpdateExecute(async, completionHandler);
          break;
        default:
          throw new NotSupportedException(Mode.ToString());
      }
    }



    /// <summary>
    /// Calculation of the disk space required for the installlation of the specified product
    /// </summary>
    public virtual long CalculateInstallationRequiredDiskSpace(Guid mainProductGuid, ProductSourceMode mode)
    {
      // Starts from the sequencer total for the product. In Install mode the package database and
      // the runtime files are added: 50,000,000 + 2,000,000 + 30,000,000 gives 82,000,000.
      long result = DeploymentManager.Sequencer.CalculateInstallationRequiredDiskSpace(mainProductGuid, mode);
      //Considér runtime & database size when the install operation is calculated
      if (Mode == WizardMode.Install)
      {
        result += MainProduct.SourceProduct.Container.DeploymentPackage.DatabaseSize;
        result += CalculateRuntimeSize();
      }
      return result;
    }

    /// <summary>
    /// Null until the first CalculateRuntimeSize call, so the runtime files are summed once per
    /// manager.
    /// </summary>
    private long? RuntimeSizeCache { get; set; } = null;
    /// <summary>
    /// Estimated the disk space required for the current runtime used by the installation
    /// </summary>
    /// <returns></returns>
    protected virtual long CalculateRuntimeSize()
    {
      if (!RuntimeSizeCache.HasValue)
      {
        var files = OSALProvider.CurrentProvider.CurrentPlatformProvider.RuntimeManager.EnumRuntimeFiles(true);
        long size = 0;
        foreach (var item in files)
        {
          var info = new FileInfo(item);
          // Listed files that do not exist count as zero instead of failing the sum.
          if (info.Exists)
          {
            size += info.Length;
          }
        }
        RuntimeSizeCache = size;
      }
      return RuntimeSizeCache.Value;
    }

    /// <summary>
    ///Cultural informations actually used
    /// </summary>
    public DeploymentCultureInfo CurrentCulture { get; set; }
    /// <summary>
    /// Returns the value associated to the specified cultural resource key according to the CurrentCulture parameter
    /// </summary>
    /// <param name="key">Resource key that we search</param>
    /// <returns></returns>
    public string GetString(string key, params object[] args) => DeploymentManager.GetString(CurrentCulture, key, args);
  }
}
