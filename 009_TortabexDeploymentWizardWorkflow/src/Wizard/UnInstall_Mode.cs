namespace Tortabex.Deployment.WizardWorkflows.Wizard
{
  /// <summary>
  /// Delete is zero, so it is the default for a new descriptor.
  /// </summary>
  public enum UnInstall_Mode
  {
    Delete = 0,
    ModifyInstalledComponents,
    ReInstall
  }
}
