using System;
using Tortabex.Data.Models;
using Tortabex.Data;
using Tortabex.Deployment.Package.Products;
using Tortabex.Deployment.Common.Data;
using System.Reflection;

namespace Tortabex.Deployment.Package
{
	/// <summary>
	/// Objet supportant un paquetage d'installation de produit
	/// </summary>
	public class DeploymentPackage : DocumentObject
	{
		/// <summary>
		/// Retourne la guid d'identification du type de document pris en charge par cet objet
		/// </summary>
		protected override Guid DatabaseTypeIdentifier
		{
			// This fixed identifier marks the document type handled by this class. Changing it
			// makes existing packages unrecognised.
			get { return new Guid("{F09D9552-661B-451C-8739-2A40F46D1046}"); }
		}

		/// <summary>
		/// Retourne le nom d'identification du type de document pris en charge par cet objet
		/// </summary>
		protected override string DatabaseTypeIdentifierName
		{
			get { return "DaldeVia's Tortabex Deployment Package"; }
		}

		/// <summary>
		/// Retourne la taille source de la base de données
		/// </summary>
		public long DatabaseSize
		{
			get { return Database.SourceSize; }
		}

		/// <summary>
		/// Initialise une nouvelle instance du paquetage
		/// </summary>
		public DeploymentPackage(string sourcePath, bool readOnly = false, string tempDirectory = null) : base(sourcePath, readOnly, tempDirectory)
		{

		}

		/// <summary>
		/// Retourne ou définit la version minimale pour le système
		/// </summary>
		public Version MinimalRequiredRuntime
		{
			get
			{
				Assembly current = Assembly.GetExecutingAssembly();
				AssemblyName currentName = current.GetName();
				return Get<Version>("MinimalRequiredRuntime", new Version(currentName.Version.Major, currentName.Version.Minor, 0, 0));
			}
			set { Set<Version>("MinimalRequiredRuntime", value); }
		}

		/// <summary>
		/// Retourne ou définit l'identifiant principale de produit
		/// </summary>
		public Guid MainProductGuid
		{
			get { return Get<Guid>("MainProductGuid", default(Guid)); }
			set { Set<Guid>("MainProductGuid", value); }
		}

		protected override void LoadDatabaseObjects()
		{
			base.LoadDatabaseObjects();

			// Products is only available after the database objects have been loaded. The base
			// load must run first so that ContentKey exists.
			Products = new ProductsContainer(this, ContentKey.Child("package/products"));
		}

		/// <summary>
		/// Retourne le conteneur du paquetage pour les produits installés à intégrer au paquetage
		/// </summary>
		public ProductsContainer Products { get; private set; }

		/// <summary>
		/// Un évènement exécuté lorsque ce paquetage est refermé.
		/// </summary>
		public event EventHandler OnClose;

		/// <summary>
		/// Ferme la source de données et libère les ressources
		/// </summary>
		public override void Close()
		{
			// OnClose is raised only after the base close has finished.
			base.Close();
			if (OnClose != null) OnClose(this, EventArgs.Empty);
		}
	}
}
