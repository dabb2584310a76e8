using System;
using Tortabex.Data.Models;
using Tortabex.Data;

namespace Tortabex.Deployment.Installers.Medias.Providers.ExternalRaw
{
	/// <summary>
	/// Objet supportant un éléments sous forme de conteneur d'objets
	/// </summary>
	public class ExternalRawEntryContainer : ContainerObject<string, ExternalRawEntry>
	{
		/// <summary>
		/// Retourne l'index de ce conteneur
		/// </summary>
		public ExternalRawIndexFile Index { get; private set; }

		/// <summary>
		/// Initialise l'objet y associe l'index souhaité
		/// </summary>
		public ExternalRawEntryContainer(IEntry key, ExternalRawIndexFile index) : base(key)
		{
			if(index == null) throw new ArgumentNullException("index");

			Index = index;
			// The cache is turned off, so every lookup goes to the external search through the
			// index.
			UsesCache = false; //Override cache => Exteral Search
		}
		
		protected override string MapKeyForName(string name)
		{
			// Names and keys are the same string in both directions.
			return name;
		}

		protected override string MapNameForKey(string key)
		{
			return key;
		}

		protected override ExternalRawEntry ObjectForKey(string key, IEntry entry)
		{
			return new ExternalRawEntry(entry, this);
		}
	}
}
