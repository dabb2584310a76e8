using System;
using System.Collections.Generic;
using Tortabex.Data;
using Tortabex.Data.Models;

namespace Tortabex.Deployment.Common.Data
{
	/// <summary>
	/// Object pour stockage de données dans le document XML de manière tyypée.
	/// </summary>
	public class InstancedDeletableKeyObject : DeletableKeyObject
	{
		/// <summary>
		/// Initialise une nouvelle instance
		/// </summary>
		public InstancedDeletableKeyObject(IEntry key) : base(key)
		{
			// These values stay in memory for this object only and are never written to the key.
			// Each instance gets its own empty dictionary.
			InstanceProperties = new Dictionary<string, object>();
		}

		/// <summary>
		/// Retourne le conteneur temporaire d'instance
		/// </summary>
		public Dictionary<string, object> InstanceProperties { get; private set; }
	}
}
