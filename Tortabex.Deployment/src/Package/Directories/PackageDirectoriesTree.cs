using System;
using Tortabex.Data;
using Tortabex.Data.Models;
using Tortabex.Deployment.Package.Installers;
using Tortabex.Deployment.Package.Objects;
using Tortabex.Deployment.Package.Components;

namespace Tortabex.Deployment.Package.Directories
{
    /// <summary>
    /// Représente l'ensemble des éléments Dossier d'un composant
    /// </summary>
    public class PackageDirectoriesTree : TreeObject<PackageDirectory>
    {
        /// <summary>
        /// Obtient le composant contenant les dossiers
        /// </summary>
        public Component Component { get; private set; }

        /// <summary>
        /// Initialise une nouvelle instance de la classe
        /// </summary>
        public PackageDirectoriesTree(Component component, IEntry key)
            : base(key)
        {
            if (component == null) throw new ArgumentNullException("component");

            this.Component = component;
        }



        /// <summary>
        /// Méthode de gestion de création des objets représentant le noeud
        /// </summary>
        protected override PackageDirectory LoadObject(IEntry key)
        {
            // Each tree node is wrapped as a PackageDirectory owned by this tree.
            return new PackageDirectory(this, key);
        }





        
        /// <summary>
        /// Exposes the protected root key to other classes in the same assembly.
        /// </summary>
        internal IEntry InternalKey { get { return this.Key; } }
    }
}
