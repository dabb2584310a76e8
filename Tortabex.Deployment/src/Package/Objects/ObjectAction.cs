namespace Tortabex.Deployment.Package.Objects
{
  /// <summary>
  /// Backed by a byte. Default is 0, so a zero-initialized action means Default.
  /// </summary>
  public enum ObjectAction
      : byte
  {
    /// <summary>
    /// Réutiliser les propriétés définies à l'extérieur du package
    /// </summary>
    Default,
    /// <summary>
    /// Ignorer la propriété (les propriétés ajoutées par le nouveau package sont supprimées)
    /// </summary>
    Ignore,
    /// <summary>
    /// Installer la propriété atemporairement
    /// </summary>
    Install,
    /// <summary>
    /// Retirer la propriété indépendemment de sa présence actuelle dans le registry de l'ordinateur
    /// </summary>
    Delete,
    /// <summary>
    /// Mettre à jour la propriété
    /// </summary>
    Update
  }
}
