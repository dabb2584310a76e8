using System;
using Tortabex.Data;
using Tortabex.Data.Models;

namespace Tortabex.Deployment.Package.Products
{
	/// <summary>
	/// Objet décrivant les informations de mise à jour publique d'un produit
	/// </summary>
	public class ProductUpdateInfos : KeyObject
	{
		/// <summary>
		/// Retourne si le produit en cours d'installation est une mise à jour
		/// </summary>
		/// <remarks>
		/// Les mises à jours ne sont pas des produits contenant un jeu de mise à jour
		/// incrémental mais bien un paquetage de mise à jour plus gros que la version 
		/// précédente de celui auquel il s'applique.
		/// </remarks>
		public bool IsUpdate
		{
			// A missing entry reads as false, so a product counts as an update only once this flag
			// has been stored.
			get { return Get<bool>("IsUpdate", false); }
			set { Set<bool>("IsUpdate", value); }
		}

		/// <summary>
		/// Retourne l'identifiant unique de la configuration via la méthode statique InstallationConfiguration.CreateConfigurationGuid
		/// </summary>
		public Guid UpdateGuid
		{
			// A missing entry reads as Guid.Empty.
			get { return Get<Guid>("UpdateGuid", default(Guid)); }
			set { Set<Guid>("UpdateGuid", value); }
		}

		/// <summary>
		/// Retourne le nom de la condition d'obtention de mise à jour permet 
		/// vérifier que le paquetage est applicable ou non au produit 
		/// déjà installé sur le disque ou détecté via les signatures.
		/// </summary>
		public string UpdateValidationConditionId
		{
			// Null when no validation condition name is stored.
			get { return Get<string>("UpdateValidationConditionId", null); }
			set { Set<string>("UpdateValidationConditionId", value); }
		}

		/// <summary>
		/// Initialise une nouvelle instance
		/// </summary>
		public ProductUpdateInfos(IEntry key) : base(key) { }
	}
}
