using Tortabex.Deployment.Assistant;
using Tortabex.Deployment.Installers;

namespace Tortabex.Deployment.UI
{
  /// <summary>
  /// Gestion d'affichage pour un virtual wizard provider
  /// </summary>
  public interface IWizardUIProvider
      : IDeploymentMessagesManager
  {
    /// <summary>
    /// Définir le resource manager par défaut et démarrer le composant
    /// </summary>
    void Initialize(SetupManager manager);
    /// <summary>
    /// Désactiver le resource manager par défaut et fermer le composant
    /// </summary>
    void UnInitialize();

    /// <summary>
    /// Définir le mode du wizard
    /// </summary>
    /// <param name="mode">Mode de fonctionnement voulu du wizard</param>
    void PrepareWizard(WizardMode mode);

    /// <summary>
    /// Démarrer la séquence du wizard
    /// </summary>
    bool RunWizard();
  }
}
