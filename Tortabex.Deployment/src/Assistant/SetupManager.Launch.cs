using System;
using System.Diagnostics;
using Tortabex.Deployment.Common.Exceptions;
using Tortabex.Deployment.Package.Objects;
using Tortabex.Deployment.Installers.Packages;
using Tortabex.Deployment.Installers;
using Tortabex.Deployment.Package.Installers;
using Tortabex.Deployment.UI;
using Tortabex.Deployment.OSAL;
using Tortabex.Deployment.OSAL.Interfaces;

namespace Tortabex.Deployment.Assistant
{
  public partial class SetupManager
  {
    /// <summary>
    /// Initializes the manager using the specified package
    /// </summary>
    /// <param name="packagePath">Path to the package file</param>
    /// <param name="baseDirectory">Base directory used for precompiled objects</param>
    /// <param name="ui">UI channel</param>
    /// <param name="delayInitialize">Using <see cref="SetupManager.Initialize()">Initialize</see> method after that you made some preinitialization such as Binding the manager with Splash Screen</param>
    public SetupManager(string packagePath, string baseDirectory, IWizardUIProvider ui = null, bool delayInitialize = false)
    {
      // Arguments are checked before any UI or DeploymentManager exists, so a failed check leaves
      // nothing to release.
      if (string.IsNullOrEmpty(packagePath))
        throw new ArgumentNullException("packagePath");
      if (!System.IO.File.Exists(packagePath))
        throw new System.IO.FileNotFoundException(packagePath);

      if (string.IsNullOrEmpty(baseDirectory))
        throw new ArgumentNullException("baseDirectory");
      if (!System.IO.Directory.Exists(baseDirectory))
        throw new System.IO.DirectoryNotFoundException(baseDirectory);
      // Must come before DeploymentManager, which receives CurrentUI. It also resets
      // CurrentCulture to invariant.
      CreateUI(ui);
      DeploymentManager = new DeploymentManager(CurrentUI, baseDirectory);
      //Load package from file
      MainProductGuid = DeploymentManager.LoadPackageFromFile(packagePath, true);
      //Delayed initialization ?
      if (!delayInitialize)
      {
        // The caller gets no instance when this throws, so the attached packages are released here.
        try
        {
          Initialize();
        }
        catch
        {
          UnInitialize();
          throw;
        }
      }
    }

    /// <summary>
    /// Initializes the manager using the specified package
    /// </summary>
    /// <param name="productGuid">Uid of the product installed</param>
    /// <param name="ui">UI channel</param>
    /// <param name="delayInitialize">Using <see cref="SetupManager.Initialize()">Initialize</see> method after that you made some preinitialization such as Binding the manager with Splash Screen</param>
    public SetupManager(Guid productGuid, IWizardUIProvider ui = null, bool delayInitialize = false)
    {
      // Guid.Empty is rejected the same way as a missing argument.
      if (productGuid== Guid.Empty)
        throw new ArgumentNullException("productGuid");
      if (!OSALProvider.PlatformProvider.RegistrationProvider.IsProductRegistered(productGuid))
        throw new ProductNotInstalledException(productGuid.ToString());
      //Check the specified package qualification and administrator rights
      if (
          OSALProvider.PlatformProvider.RegistrationProvider.IsAdministratorProduct(productGuid)
          &&
          !OSALProvider.CurrentProvider.CurrentPlatformProvider.UserRightsProvider.HasAdministratorRights
        )
      {
        // DeploymentManager is still null here, so this call does nothing.
        UnInitialize();
        throw new AdministratorRightsRequiredForPackageException();
      }
      CreateUI(ui);
      //Retrieve the localisation and the base folder of the product
      var installedInfos = OSALProvider.PlatformProvider.RegistrationProvider.GetRegisteredInfos(productGuid);
      // Invariant is the fallback when the registered culture cannot be built, and that exception
      // is discarded.
      CurrentCulture = DeploymentCultureInfo.InvariantCulture;
      try
      {
        CurrentCulture = new DeploymentCultureInfo(installedInfos.InstalledCulture);
      }
      catch { /*Retrieve the default package language*/}
      // The registered runtime instance folder is the base directory here, instead of a
      // caller-supplied one.
      DeploymentManager = new DeploymentManager(CurrentUI, installedInfos.RuntimeInstanceFolder);
      MainProductGuid = productGuid;      
      DeploymentManager.LoadProductFromRegistry(productGuid);
      //Delayed initialization ?
      if (!delayInitialize)
        Initialize();
    }
    /// <summary>
    /// Run the user interface
    /// </summary>
    /// <returns>The return value from RunWizard</returns>
    public virtual bool UIRun()
    {
      // The mode must reach the UI before the wizard runs.
      CurrentUI.PrepareWizard(Mode);
      return CurrentUI.RunWizard();
    }

    /// <summary>
    /// Initilize the manager main product
    /// </summary>
    protected virtual void InitializeMainProduct()
    {
      //Load first package
      MainProduct = DeploymentManager.Package[MainProductGuid];
      //Main product name
      string displayedProductName = GetString("DisplayedProductName");
      // A missing or empty DisplayedProductName resource falls back to the default product name.
      MainProductName = string.IsNullOrEmpty(displayedProductName) ? MainProduct.DefaultProduct.ProductName : displayedProductName;
      //Administrator dependency check
      if (MainProduct.DefaultProduct.IsAdministratorPackage && !OSALProvider.CurrentProvider.CurrentPlatformProvider.UserRightsProvider.HasAdministratorRights)
      {
        Trace.WriteLine("Admin rights dependency check failure");
        // Releases the loaded packages before throwing, so the caller has nothing left to close.
        UnInitialize();
        throw new AdministratorRightsRequiredForPackageException();
      }
      //Evaluate the default operation mode
      if (DeploymentManager.IsProductInstalled(MainProductGuid))
      {
        Trace.WriteLine("Starting from Installed Product");
        // Registry state is loaded before the mode is evaluated from it.
        DeploymentManager.LoadProductFromRegistry(MainProductGuid);
        var regInfos = OSALProvider.PlatformProvider.RegistrationProvider.GetRegisteredInfos(MainProductGuid);
        try
        {
          // On failure the previous culture is kept and the error is only traced.
          CurrentCulture = new DeploymentCultureInfo(regInfos.InstalledCulture);
        }
        catch (Exception ex)
        {
          Trace.WriteLine(ex);
        }
        EvaluateMode_InstalledProduct();
      }
      else
      {
        Trace.WriteLine("Starting from UnInstalled Product");
        EvaluateMode_NotInstalledProduct();
      }
      // Default features are applied only in Install mode, whether for a fresh install or an
      // upgrade.
      if (Mode == WizardMode.Install)
      {
        //Apply default product...
        MainProduct.FeaturesManager.ApplyDefaultFeature(ProductSourceMode.Source);
      }
    }
    /// <summary>
    /// Evaluation of the default mode when the product is not installed on the target
    /// </summary>
    protected virtual void EvaluateMode_NotInstalledProduct()
    {
      this.Mode = WizardMode.Install;
      Trace.WriteLine($"EvaluateMode_NotInstalledProduct : {this.Mode}");
    }
    /// <summary>
    /// Evaluation of the default mode if the product is registred on the target
    /// </summary>
    protected virtual void EvaluateMode_InstalledProduct()
    {
      // A product without a source package can only be uninstalled.
      if (MainProduct.SourceProduct == null)
      {
        Mode = WizardMode.UnInstall;
      }
      else
      {
        Trace.WriteLine($"InstalledProductVersion:{MainProduct.InstalledProduct.ProductVersion}, SourceProductVersion:{MainProduct.SourceProduct.ProductVersion}");
        // Installed newer than source throws. Older gives Install, which InstallExecute runs as
        // uninstall then install. Equal gives UnInstall. Installed 2.0 against source 2.1 gives
        // Install.
        if (MainProduct.InstalledProduct.ProductVersion > MainProduct.SourceProduct.ProductVersion)
          throw new SuperiorVersionOfInstalledProductException($"CurrentVersion:{MainProduct.SourceProduct.ProductVersion}, InstalledVersion:{MainProduct.InstalledProduct.ProductVersion}");
        else if (MainProduct.InstalledProduct.ProductVersion < MainProduct.SourceProduct.ProductVersion)
          Mode = WizardMode.Install;
        else
          Mode = WizardMode.UnInstall;
      }
      Trace.WriteLine($"EvaluateMode_InstalledProduct : {this.Mode}");
    }
    /// <summary>
    /// Initialize the user interface
    /// </summary>
    protected virtual void CreateUI(IWizardUIProvider ui)
    {
      // Culture is reset here, so any culture read from the registry must be set after CreateUI.
      CurrentCulture = DeploymentCultureInfo.InvariantCulture;
      // Falls back to the platform UI, then to NullUIProvider, so CurrentUI is not null
      // afterwards.
      if (ui == null)
        ui = (IWizardUIProvider)OSALProvider.CurrentProvider.CurrentPlatformProvider.BuildUIProvider();
      if (ui == null)
        ui = new NullUIProvider();
      CurrentUI = ui;
    }

    /// <summary>
    /// Preparation of di the manager. Must be called after that the MainProductGuid is defined
    /// </summary>
    public virtual void Initialize()
    {
      // Runs once per instance. The flag is set before the work, so a failing
      // InitializeMainProduct still blocks a second call.
      if (initialized)
        throw new InvalidOperationException("Le gestionnaire est déjà initialisé");
      initialized = true;
      //Initiialize main product
      InitializeMainProduct();
      //Initialize UI
      CurrentUI.Initialize(this);
    }
    /// <summary>
    /// Dispose the instance manager
    /// </summary>
    public virtual void UnInitialize()
    {
      // Repeated calls do nothing once DeploymentManager is null.
      if (DeploymentManager != null)
      {
        DeploymentManager.CloseAttachedPackages();
        DeploymentManager = null;
      }
    }
  }
}
