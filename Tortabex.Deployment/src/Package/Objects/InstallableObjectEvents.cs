using System;
using Tortabex.Deployment.Package.Objects;
using Tortabex.Data;
using Tortabex.Data.Models;

namespace Tortabex.Deployment.Package.Objects
{
    /// <summary>
    /// Initialise une nouvelle instance de la classe InstallableObjectEvents.
    /// </summary>
    /// <param name="key">Cléf de la base de donnée pour accéder à la table InstallableObjectEvents</param>
    public class InstallableObjectEvents : KeyObject
    {
        /// <summary>
        /// Each hook property reads and writes one named value under this entry; a hook that was
        /// never set reads back as null.
        /// </summary>
        public InstallableObjectEvents(IEntry key)
            : base(key)
        {
        }

        /// <summary>
        /// Obtient ou défini l'id de l'action personnalisée à appeler avant la mise à jour
        /// </summary>
        public String CustomActionId_BeforeUpdate
        {
            get
            {
                // The stored value names must stay unchanged, because renaming one would orphan
                // hooks already written into existing packages.
                return Get<String>("Before_Update", null);
            }
            set
            {
                Set<String>("Before_Update", value);
            }
        }

        /// <summary>
        /// Obtient ou défini l'id de l'action personnalisée à appeler après la mise à jour
        /// </summary>
        public String CustomActionId_AfterUpdate
        {
            get
            {
                return Get<String>("After_Update", null);
            }
            set
            {
                Set<String>("After_Update", value);
            }
        }

        /// <summary>
        /// Obtient ou défini l'id de l'action personnalisée à appeler avant l'installation
        /// </summary>
        public String CustomActionId_BeforeInstall
        {
            get
            {
                return Get<String>("Before_Install", null);
            }
            set
            {
                Set<String>("Before_Install", value);
            }
        }

        /// <summary>
        /// Obtient ou défini l'id de l'action personnalisée à appeler après l'installation
        /// </summary>
        public String CustomActionId_AfterInstall
        {
            get
            {
                return Get<String>("After_Install", null);
            }
            set
            {
                Set<String>("After_Install", value);
            }
        }

        /// <summary>
        /// Obtient ou défini l'id de l'action personnalisée à appeler avant la supression
        /// </summary>
        public String CustomActionId_BeforeDelete
        {
            get
            {
                // The delete hooks are separate values from the install and update hooks, so a
                // component can run different actions per phase.
                return Get<String>("Before_Delete", null);
            }
            set
            {
                Set<String>("Before_Delete", value);
            }
        }

        /// <summary>
        /// Obtient ou défini l'id de l'action personnalisée à appeler après la supression
        /// </summary>
        public String CustomActionId_AfterDelete
        {
            get
            {
                return Get<String>("After_Delete", null);
            }
            set
            {
                Set<String>("After_Delete", value);
            }
        }
    }
}
