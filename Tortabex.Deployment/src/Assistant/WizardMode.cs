/*
 * Wizard operation modes; Modify and Maintenance are aliases with Update's value, so a switch case
 * on Update also matches them.
 */
namespace Tortabex.Deployment.Assistant
{
  public enum WizardMode
  {
    Install,
    UnInstall,
    Update,
    Modify = Update,
    Maintenance = Update
  }

}
