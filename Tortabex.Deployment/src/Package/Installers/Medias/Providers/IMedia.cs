using System.IO;
using Tortabex.Data;
using Tortabex.Deployment.Common.Exceptions;

namespace Tortabex.Deployment.Package.Installers.Medias.Providers
{
  /// <summary>
  /// Factorisation des membres d'un media
  /// </summary>
  public interface IMedia
  {
    /// <summary>
    /// Statut du média : true si il es chargé sinon false
    /// </summary>
    bool Loaded { get; }
    /// <summary>
    /// Fermeture du média
    /// </summary>
    void UnLoad();
    /// <summary>
    /// Retourne l'entrée dont l'identifiant est spécifié sinon null
    /// </summary>
    /// <param name="id">Identifiant de l'élement dans le blobstore</param>
    /// <param name="canCreate">Indique si l'entrée doit être crée si elle n'existe pas</param>
    /// <returns><see cref="IMediaContentItem"/> ou null si l'entrée n'existe pas</returns>
    IMediaContentItem this[string id, bool canCreate = false] { get; }
    /// <summary>
    /// Verification de l'existence d'une entrée
    /// </summary>
    /// <param name="id">Clé sujet</param>
    /// <returns>true si l'entrée existe sinon false</returns>
    bool Exists(string id);    
    /// <summary>
    /// Saving media
    /// </summary>
    void Flush();
    /// <summary>
    /// Clear media content
    /// </summary>
    void Clear();
    
  }

  /// <summary>
  /// One entry of an IMedia, obtained through its indexer. PropertiesKey has no setter, so the key
  /// is fixed for the entry. OpenBlob with canCreate true may create the stream, and Delete removes
  /// every definition tied to the entry.
  /// </summary>
  public interface IMediaContentItem
  {
    /// <summary>
    /// Valeur de clé non modifiable (Pas de set...)
    /// </summary>
    IEntry PropertiesKey { get; }
    /// <summary>
    /// Ouverture d'une donnée
    /// </summary>
    /// <returns></returns>
    Stream OpenBlob(bool canCreate);
    /// <summary>
    /// Suppression de toutes les définitions associées à l'entrée
    /// </summary>
    void Delete();
  }
}
