using System;
using System.IO;
using Tortabex.Deployment.Package.Installers.Medias.Providers;


namespace Tortabex.Deployment.Installers.Medias.Providers.ExternalArchive
{
	/// <summary>
	/// Objet de gestion des media d'installation de type archives externes
	/// </summary>
	public class ExternalArchiveMedia : IMedia
	{
		/// <summary>
		/// Retourne le fichier de ce media
		/// </summary>
		public string MediaFile { get; private set; }
		
		/// <summary>
		/// Retourne si le support est en lecture seule
		/// </summary>
		public bool ReadOnly { get; private set; }

		/// <summary>
		/// Retourne l'identifiant du media
		/// </summary>
		public Guid MediaGuid { get; private set; }

		/// <summary>
		/// Retourne l'archive interne de stockage
		/// </summary>
		private ExternalArchiveFile Archive { get; set; }

		/// <summary>
		/// Initialise une nouvelle instance du support
		/// </summary>
		public ExternalArchiveMedia(string mediaFile, bool readOnly, Guid mediaGuid)
		{
			if (string.IsNullOrEmpty(mediaFile)) throw new ArgumentNullException("mediaFile");

			MediaFile = mediaFile;
			ReadOnly = readOnly;
			MediaGuid = mediaGuid;

			//Ouvrir le support
			// Obligation de le vérifier
			Archive = new ExternalArchiveFile(mediaFile, readOnly, Path.GetDirectoryName(mediaFile));
			// A read-only archive, or one that already carries a guid, must match the expected
			// guid. A writable archive with no guid yet is stamped with the expected one and
			// saved.
			if (readOnly || Archive.MediaGuid != Guid.Empty)
			{
				if (Archive.MediaGuid != mediaGuid)
				{
					Guid actualGuid = Archive.MediaGuid;
					// The archive is closed before throwing so it is not left open. The actual
					// guid is read first because the archive is then closed.
					Archive.Close();
					throw new InvalidDataException(string.Format("Le media trouvé a pour guid {0} alors qu'un guid {1} était attendu.", actualGuid, mediaGuid));
				}
			}
			else
			{
				Archive.MediaGuid = mediaGuid;
				Archive.Save();
			}
		}

		/// <summary>
		/// Retourne si le media est chargé ou non
		/// </summary>
		public bool Loaded
		{
			// Reports false once UnLoad or a failed guid check has closed the archive.
			get { return !Archive.Closed; }
		}

		/// <summary>
		/// Décharges le media d'installation en cours
		/// </summary>
		public void UnLoad()
		{
			if (Loaded)
			{
				Archive.Close();
			}
		}

		/// <summary>
		/// Accède à un item du support (avec détection des fichiers exploitant un système de fichier temporaire)
		/// </summary>
		public IMediaContentItem this[string id, bool canCreate = false]
		{
			// Creation is never allowed on a read-only media, whatever canCreate says.
			get { return Archive.StorageMedia[id, canCreate && !ReadOnly]; }
		}

		/// <summary>
		/// Retourne si le média contient l'élément souhaité
		/// </summary>
		public bool Exists(string id)
		{
			return Archive.StorageMedia.Exists(id);
		}

		/// <summary>
		/// Sauvegarde les informations de ce media dans son archive de stockage.
		/// </summary>
		public void Flush()
		{
			Archive.Save();
		}

		/// <summary>
		/// Supprime toutes les informations dans ce support d'installations
		/// </summary>
		public void Clear()
		{
			Archive.StorageMedia.Clear();
		}
	}
}
