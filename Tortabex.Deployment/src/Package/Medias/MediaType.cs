namespace Tortabex.Deployment.Package.Medias
{
  /// <summary>
  /// Backed by a byte. Values follow declaration order from Embedded = 0, so reordering changes
  /// stored numbers.
  /// </summary>
  public enum MediaType
      : byte
  {
    /// <summary>
    /// Controlleur de type Tortabex.Archive Merged - Il fait partie du package principal
    /// </summary>
    Embedded,
    /// <summary>
    /// Controlleur de type Tortabex.Archive MsCab - Il est un fichier séparé du package
    /// </summary>
    ExternalArchive,
    /// <summary>
    /// Controlleur de fichiers sur le disque - présents dans un dossier séparé du package
    /// </summary>
    ExternalRaw,
    /// <summary>
    /// Vers un fichier dynamique externe
    /// </summary>
    ExternalPlugin,
    /// <summary>
    /// Identique à Embedded
    /// </summary>
    Archive = Embedded
  }
}
