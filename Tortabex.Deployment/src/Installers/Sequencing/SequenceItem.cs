namespace Tortabex.Deployment.Installers.Sequencing
{
	/// <summary>
	/// Définit si un objet entre dans le cadre d'un traitement ou non
	/// </summary>
	public class SequenceItem<T>
	{
		/// <summary>
		/// Retourne ou définit l'objet effectif représenté par cette structure
		/// </summary>
		public T Item { get; set; }

		/// <summary>
		/// Retourne ou définit si l'objet est actif ou non
		/// </summary>
		public bool Included { get; set; }

		public SequenceItem()
		{
			// A new item starts out excluded.
			Included = false;
		}
	}
}
