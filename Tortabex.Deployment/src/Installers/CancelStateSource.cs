namespace Tortabex.Deployment.Installers
{
  /// <summary>
  /// Records which side asked for a cancellation. None means no particular source.
  /// </summary>
  public enum CancelStateSource
  {
    /// <summary>
    /// Arbitrairement
    /// </summary>
    None,
    /// <summary>
    /// Revient sur le choix de l'utilisateur
    /// </summary>
    User,
    /// <summary>
    /// Défini par le système
    /// </summary>
    System
  }
}
