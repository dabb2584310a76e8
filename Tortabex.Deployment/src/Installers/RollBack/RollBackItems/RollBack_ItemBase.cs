namespace Tortabex.Deployment.Installers.RollBack.RollBackItems
{
    /// <summary>
    /// Base des éléments d'annulation d'installation.
    /// </summary>
    public abstract class RollBack_ItemBase
    {
        /// <summary>
        /// Exécute l'action d'annulation.
        /// </summary>
        public abstract void Execute(RollBackProvider provider);

        /// <summary>
        /// Retourne la description de l'élément.
        /// </summary>
        public abstract string Description { get; }

        /// <summary>
        /// Termine le traitement de l'élément.
        /// </summary>
        public virtual void Finalize(RollBackProvider provider)
        {

        }
    }
}
