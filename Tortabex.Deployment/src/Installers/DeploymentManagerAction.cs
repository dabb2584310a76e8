namespace Tortabex.Deployment.Installers
{
  /// <summary>
  /// Define the manager action type that must be executed
  /// </summary>
  internal enum DeploymentManagerAction
  {
    /// <summary>
    /// Only two values. Modify and reinstall have no separate entry here.
    /// </summary>
    Install,
    UnInstall
  }
}
