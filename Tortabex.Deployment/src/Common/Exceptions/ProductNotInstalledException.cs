using System;

namespace Tortabex.Deployment.Common.Exceptions
{
	/// <summary>
	/// Indique si le produit spécifié n'est pas installé
	/// </summary>
	[Serializable()]
	public class ProductNotInstalledException : Exception
	{
		/// <summary>
		/// Initialise une nouvelle instance de l'exception
		/// </summary>
		public ProductNotInstalledException() { }

		/// <summary>
		/// Initialise une nouvelle instance de l'exception
		/// </summary>
		public ProductNotInstalledException(string message) : base(message) { }

		/// <summary>
		/// Initialise une nouvelle instance de l'exception
		/// </summary>
		public ProductNotInstalledException(string message, Exception inner) : base(message, inner) { }

		/// <summary>
		/// Initialise une nouvelle instance de l'exception
		/// </summary>
		protected ProductNotInstalledException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
	}
}
