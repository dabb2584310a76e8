using System;
using Tortabex.Data;
using Tortabex.Deployment.Common.Data;
using Tortabex.Deployment.OSAL;

namespace Tortabex.Deployment.Package.Medias
{
	/// <summary>
	/// Objet supportant un média d'installation
	/// </summary>
	/// <remarks>
	/// Un média supporte tous les fichiers d'installation d'un produit.
	/// Actuellement trois types de médias peuvent être utilisés :<br />
	/// - Les médias archive exploitent des archives indexées compressées (7zip)<br />
	/// - Les médias blob exploitent un fichier contenant les données sous forme binaires non compressées et placées à l'aide d'un index<br />
	/// - Les médias physiques sont des répertoires placés sur le disque qui n'exploitent pas du tout l'index de données.<br />
	/// </remarks>
	public class Media : InstancedDeletableKeyObject
	{
		/// <summary>
		/// Retourne le conteneur supportant cet objet
		/// </summary>
		public MediasContainer MediasContainer { get; private set; }

		/// <summary>
		/// Initialisé une nouvelle instance de l'objet
		/// </summary>
		public Media(MediasContainer mediasContainer, IEntry key)
			: base(key)
		{
			if (mediasContainer == null) throw new ArgumentNullException("mediasContainer");
			this.MediasContainer = mediasContainer;
			// Media properties live in their own child entry under the media key.
			PropertiesKey = key.Child("properties");
		}

		/// <summary>
		/// Retourne l'identifiant unique du media
		/// </summary>
		/// <remarks>Toutes les données de provenance sont forcément des unités d'archives</remarks>
		public Guid MediaId
		{
			// The key name must be a Guid string, otherwise this throws a FormatException.
			get { return new Guid(Key.Name); }
		}

		/// <summary>
		/// Retourne le type du media de 
		/// </summary>
		public MediaType MediaType
		{
			// A missing entry reads as Archive.
			get { return Get<MediaType>("MediaType", MediaType.Archive); }
			set { Set<MediaType>("MediaType", value); }
		}

		/// <summary>
		/// Retourne le type de compression d'un media
		/// </summary>
		public OSAL.IO.Compression.CompressionType CompressionType
		{
			// A missing entry reads as no compression.
			get { return Get<OSAL.IO.Compression.CompressionType>("CompressionType", OSAL.IO.Compression.CompressionType.None); }
			set { Set<OSAL.IO.Compression.CompressionType>("CompressionType", value); }
		}

		/// <summary>
		/// Retourne le sous nom d'entrée des propriétés d'un media
		/// </summary>
		public IEntry PropertiesKey { get; private set; }

		/// <summary>
		/// Retourne l'identifiant de la disquette contenant ce media.
		/// Retourne Guid.Empty si ce média ne requiert aucun disque
		/// </summary>
		public Guid MediaCD
		{
			// Guid.Empty means the media needs no disk.
			get { return Get<Guid>("MediaCD", Guid.Empty); }
			set { Set<Guid>("MediaCD", value); }
		}
	}
}
