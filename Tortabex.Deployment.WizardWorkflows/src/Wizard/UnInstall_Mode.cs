/*
 * Three uninstall modes numbered 0 to 2; each Component_ alias has its base value and compares
 * equal to it.
 */
namespace Tortabex.Deployment.WizardWorkflows.Wizard
{
  public enum UnInstall_Mode
  {
    Delete = 0,
    ModifyInstalledComponents,
    ReInstall,
    Component_UnInstallOnly_UnInstallMode = Delete,
    Component_UnInstallOnly_ModifyMode = ModifyInstalledComponents,
    Component_UnInstallOnly_ReInstallMode = ReInstall
  }
}
