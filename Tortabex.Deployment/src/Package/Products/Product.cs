using System;
using Tortabex.Data;
using Tortabex.Deployment.Common.Data;
using Tortabex.Deployment.OSAL;
using Tortabex.Deployment.Package.AssemblyPacks;
using Tortabex.Deployment.Package.CDs;
using Tortabex.Deployment.Package.Components;
using Tortabex.Deployment.Package.ExternalAssemblyActions;
using Tortabex.Deployment.Package.Features;
using Tortabex.Deployment.Package.Medias;
using Tortabex.Deployment.Package.Objects;
using Tortabex.Deployment.Package.Resources;

namespace Tortabex.Deployment.Package.Products
{
	/// <summary>
	/// Définition d'un produit
	/// </summary>
	public class Product : InstancedDeletableKeyObject
	{
		/// <summary>
		/// Retourne le conteneur d'attache du produit.
		/// </summary>
		public ProductsContainer Container { get; private set; }

		/// <summary>
		/// Retourne la racine de l'arbre d'installation des composants
		/// </summary>
		public FeaturesContainerTree Features { get; private set; }

		/// <summary>
		/// Retourne le conteneur de composants pour le produit
		/// </summary>
		public ComponentsContainer Components { get; private set; }

		/// <summary>
		/// Retourne les media d'installation pour le produit
		/// </summary>
		public MediasContainer Medias { get; private set; }

		/// <summary>
		/// Retourne les disques utilisés par le produit
		/// </summary>
		public CDsContainer Disks { get; private set; }

		/// <summary>
		/// Retourne le gestionnaire d'évènements et 
		/// bloc des commandes de bases pour l'état de l'installation de ce 
		/// produit.
		/// </summary>
		public InstallableObjectEvents Events { get; private set; }

		/// <summary>
		/// Retourne le conteneur vers les conditions de validité pour l'installation de ce produit
		/// </summary>
		public ExternalAssemblyActionReferenceListContainer Conditions { get; private set; }

		/// <summary>
		/// Retourne le conteneur de commandes personnalisées
		/// </summary>
		public ExternalAssemblyActionReferenceListContainer CustomActions { get; private set; }

		/// <summary>
		/// Retourne le container d'assemblies externes
		/// </summary>
		public AssemblyPacksContainer ExternalAssemblies { get; private set; }

		/// <summary>
		/// Retourne l'entré de base du document concernant le noeud d'élément étendus du produit.
		/// </summary>
		public IEntry ExtendedContent { get; private set; }

		/// <summary>
		/// Retourne le conteneur de ressources d'installation
		/// </summary>
		public ResourcesContainer Resources { get; private set; }

		/// <summary>
		/// Retourne le jeu de commandes du produit à exécuter lors des actions standards de désinstallation, 
		/// réparation, initialisation et de primaire d'installation du produit.
		/// </summary>
		public ProductActionsCommandLines ProductActions { get; private set; }

		/// <summary>
		/// Initialise une nouvelle instance de l'objet produit de déploiement.
		/// </summary>
		public Product(ProductsContainer container, IEntry key) : base(key)
		{
			// The container is required because Save goes through it to reach the package.
			if (container == null) throw new ArgumentNullException("container");

			Container = container;

			// Child entries are resolved under this product's key, so each product keeps its own
			// content, disks, medias, features and events.
			ProductActions = new ProductActionsCommandLines(key.Child("productactions"));

			Disks = new CDsContainer(this, this.Key.Child("content/disks"));
			Medias = new MediasContainer(this, this.Key.Child("content/medias"));
			Features = new FeaturesContainerTree(this, this.Key.Child("content/features"));
			Components = new ComponentsContainer(this, this.Key.Child("content/components"));
			Conditions = new ExternalAssemblyActionReferenceListContainer(this.Key.Child("content/conditions"));
			CustomActions = new ExternalAssemblyActionReferenceListContainer(this.Key.Child("content/customactions"));
			ExternalAssemblies = new AssemblyPacksContainer(this.Key.Child("content/assemblies"));
			Resources = new ResourcesContainer(this.Key.Child("content/resources"));
			// This is kept as a raw entry and is not wrapped in a typed container.
			ExtendedContent = this.Key.Child("content/extended");
			Events = new InstallableObjectEvents(this.Key.Child("events"));

			// Seeds the in-memory path from the stored one. This must run after the base
			// constructor has created InstanceProperties. Without it, the InstanceTargetPath
			// getter would throw because the "TargetPath" key would be missing.
			InstanceTargetPath = TargetPath;
		}

		/// <summary>
		/// Retourne l'identifiant identifiant ce produit dans le 
		/// paquetage d'installation
		/// </summary>
		public virtual Guid ProductGuid
		{
			// The key name must be a Guid string, otherwise this throws a FormatException on every
			// read.
			get { return new Guid(Key.Name); }
		}

		/// <summary>
		/// Retourne ou définit le mode d'intégration du produit à l'installation
		/// </summary>
		/// <remarks>Certaines formes d'installations prévoient un produit d'installation d'un ou plusieurs produits. 
		/// Développés dans cette optique, certains produits ne deviennent exécutables qu'après avoir été intégrés à 
		/// un produit primaire ou externe (par exemple un produit utilisé pour joindre des media pré-installés à l'installation 
		/// d'une application.
		/// </remarks>
		public ProductEmbeddingMode EmbeddingMode
		{
			// A missing entry reads as Standalone.
			get { return Get<ProductEmbeddingMode>("EmbeddingMode", ProductEmbeddingMode.Standalone); }
			set { Set<ProductEmbeddingMode>("EmbeddingMode", value); }
		}

		/// <summary>
		/// Retourne ou définit si cette version du produit est prévue pour une installation à caractère administrateur ou non
		/// </summary>
		public bool IsAdministratorPackage
		{
			// A missing entry reads as true, so a product is an administrator package unless it
			// says otherwise.
			get { return Get<bool>("IsAdministratorPackage", true); }
			set { Set<bool>("IsAdministratorPackage", value); }
		}

		/// <summary>
		/// Retourne ou définit le chemin d'installation actuel (Pour ce process d'installateur)
		/// </summary>
		public string InstanceTargetPath
		{
			// The dictionary indexer throws if the key is absent. The constructor always adds it,
			// and a null value comes back as null.
			get { return InstanceProperties["TargetPath"] as string; }
			set { InstanceProperties["TargetPath"] = value; }
		}

		/// <summary>
		/// Retourne ou définit le chemin d'installation pour ce produit
		/// </summary>
		public string TargetPath
		{
			get { return Get<string>("TargetPath", null); }
			// Setting the stored path also overwrites the in-memory path. Setting
			// InstanceTargetPath alone leaves the stored path unchanged.
			set { Set<string>("TargetPath", value); InstanceTargetPath = value; }
		}

		/// <summary>
		/// Retounre le nom commercial du produit
		/// </summary>
		public string ProductName
		{
			get { return Get<string>("ProductName", null); }
			set { Set<string>("ProductName", value); }
		}

		/// <summary>
		/// Retourne le nom de la société ayant publié le produit
		/// </summary>
		public string ProductCompany
		{
			get { return Get<string>("ProductCompany", null); }
			set { Set<string>("ProductCompany", value); }
		}

		/// <summary>
		/// Retourne l'adresse internet de publication du produit.
		/// </summary>
		public string ProductUrl
		{
			get { return Get<string>("ProductUrl", null); }
			set { Set<string>("ProductUrl", value); }
		}

		/// <summary>
		/// Retourne le nom de l'auteur du produit
		/// </summary>
		public string ProductAuthor
		{
			get { return Get<string>("ProductAuthor", null); }
			set { Set<string>("ProductAuthor", value); }
		}

		/// <summary>
		/// Retourne la description du produit contenue dans le produit
		/// </summary>
		public string ProductDescription
		{
			get { return Get<string>("ProductDescription", null); }
			set { Set<string>("ProductDescription", value); }
		}

		/// <summary>
		/// Retourne les mots clés pour ce produit
		/// </summary>
		public string ProductKeywords
		{
			get { return Get<string>("ProductKeywords", null); }
			set { Set<string>("ProductKeywords", value); }
		}

		/// <summary>
		/// Retourne ou définit la version de ce produit
		/// </summary>
		public Version ProductVersion
		{
			get { return Get<Version>("ProductVersion", null); }
			set { Set<Version>("ProductVersion", value); }
		}

		/// <summary>
		/// Retourne ou définit la date du produit. 
		/// </summary>
		/// <remarks>La date de ce produit devrait toujours être inférieure ou égale 
		/// à la date minimale du paquetage d'installation. 
		/// Faites une vérification lors de la modification d'un produit à l'aide d'outils customisés.
		/// </remarks>
		public DateTime ProductDate
		{
			// A missing entry reads as DateTime.MinValue.
			get { return Get<DateTime>("ProductDate", default(DateTime)); }
			set { Set<DateTime>("ProductDate", value); }
		}
	
		/// <summary>
		/// Retourne ou définit le media de sauvegarde pour ce produit.
		/// </summary>
		public Guid BackupMediaGuid
		{
			// Guid.Empty when no backup media is stored.
			get { return Get<Guid>("BackupMediaGuid", default(Guid)); }
			set { Set<Guid>("BackupMediaGuid", value); }
		}

		/// <summary>
		/// Retourne ou définit si ce produit prend en charge le desinstallation
		/// </summary>
		public bool SupportAction_Uninstall
		{
			// A missing entry reads as true, so uninstall is supported by default.
			get { return Get<bool>("SupportAction_Uninstall", true); }
			set { Set<bool>("SupportAction_Uninstall", value); }
		}

		/// <summary>
		/// Sauve le contenu du produit dans le paquetage
		/// </summary>
		public void Save()
		{
			// This saves the whole package document, not only this product.
			Container.DeploymentPackage.Save();
		}
	}
}
