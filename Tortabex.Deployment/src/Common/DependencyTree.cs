using System;
using System.Collections.Generic;
using System.Linq;

namespace Tortabex.Deployment.Common
{
    /// <summary>
    /// Classes et méthodes d'aide à la gestion d'un arbre de dépendences
    /// </summary>
    public class DependencyTree<T>
    {
        /// <summary>
        /// Initialise une nouvelle instance de la classe
        /// </summary>
        public DependencyTree()
        {
            this.Elements = new List<DependencyItem>();
        }




        /// <summary>
        /// Obtient une liste des éléments traités par l'arbre
        /// </summary>
        public virtual List<DependencyItem> Elements { get; protected set; }




        /// <summary>
        /// Programme l'énumération des éléments en fonction des liens de dépendence entre objets
        /// </summary>
        public virtual DependencyItem[] Linearize()
        {
            Dictionary<DependencyItem, List<DependencyItem>> remainingDependencies = new Dictionary<DependencyItem, List<DependencyItem>>(); //l'objet et la liste des dépendences



            //construit le dictionnaire de travail avec les dépendences
            foreach (var element in this.Elements)
            {
                //on effectue une legère vérification visant à supprimer les dépendences erronées (provoquées par exemple par les suprression de clés publiques obsolètes)
                DeleteGarbageDependencies(element);

                // Dependencies are copied so that Linearize strips the working lists and never the
                // items' own lists.
                remainingDependencies[element] = new List<DependencyItem>(element.Dependencies.ToArray());
            }


            List<DependencyItem> result = new List<DependencyItem>();


            bool available = false;

            List<DependencyItem> current_pass = new List<DependencyItem>();

            // Each pass removes all items with no open dependencies; for A<-B<-C the passes yield
            // [A], [B], [C].
            while (remainingDependencies.Count > 0)
            {

                available = false;
                current_pass.Clear();

                foreach (var element in remainingDependencies)
                {
                    //cherchons les éléments disponibles
                    if (element.Value.Count < 1)
                    {
                        available = true;
                        current_pass.Add(element.Key);
                    }
                }

                // No free item while some remain means a cycle or a dependency that is not in
                // Elements; the remaining state goes into the exception.
                if (!available)
                {


                    //construit une exception générale

                    throw new InvalidDependencyTreeException()
                    {
                        CurrentState = remainingDependencies
                    };
                }

                // les ajoutes à la liste résultat
                foreach (var element in current_pass)
                    remainingDependencies.Remove(element);

                result.AddRange(current_pass.ToArray());


                //supprime les dépendence satisfaites
                foreach (var element in remainingDependencies)
                {
                    // Satisfied dependencies are removed by reference, because DependencyItem does
                    // not override equality.
                    element.Value.RemoveAll(delegate(DependencyItem item)
                        {
                            return current_pass.Contains(item);
                        });
                }

            }


            // Items in the same pass keep the dictionary's enumeration order, which is not
            // guaranteed to match insertion.
            return result.ToArray();
        }




        /// <summary>
        /// Effectue une simple vérification des données de l'objet représentant une dépendence, visant à supprimer les fausses dépendences
        /// </summary>
        public virtual void DeleteGarbageDependencies(DependencyItem item)
        {
            if (item != null)
            {
                //search for null values
                item.Dependencies.RemoveAll(dependency => dependency == null);
            }
        }




        /// <summary>
        /// Génère une dépendence particulière dont le sens est inversé, de sorte à générer  un token de complétion d'un groupe d'autre dépendences
        /// </summary>
        public virtual DependencyItem GenerateCompletionItem(DependencyItem[] relatedItems)
        {
            // Without related items no token is made and the caller gets null.
            if (relatedItems == null || relatedItems.Length < 1) return null;


            CompletionItem item = new CompletionItem();


            // The completion item becomes free only after all related items have been placed, so
            // anything that depends on it runs after the whole group.
            item.Dependencies.AddRange(relatedItems);


            this.Elements.Add(item);

            return item;
        }




        /// <summary>
        /// Génère une dépendence à partir d'un élément
        /// </summary>
        /// <param name="dependencies">Dépendences témoins</param>
        public virtual DependencyItem ItemFromContent(T content, DependencyItem[] dependencies, bool addToElements = true)
        {
            //génère une dépendence temoin

            DependencyItem item = new DependencyItem(content);

            if (dependencies != null)
                item.Dependencies.AddRange(dependencies);

            if(addToElements)
                Elements.Add(item);

            return item;
        }

        /// <summary>
        /// Génère une dépendence à partir d'un élément
        /// </summary>
        /// <param name="dependency">Dépendence témoin</param>
        public virtual DependencyItem ItemFromContent(T content, DependencyItem dependency, bool addToElements = true)
        {
            //génère une dépendence temoin

            DependencyItem item = ItemFromContent(content, (DependencyItem[])null, addToElements);

            if (dependency != null)
                item.Dependencies.Add(dependency);
            return item;
        }






        /// <summary>
        /// Représente une exception générée lors de l'invocation de la méthode Linearize
        /// </summary>
        [Serializable]
        public class InvalidDependencyTreeException : Exception
        {
            /// <summary>
            /// Obtient l'état de l'arbre actuellement traité qui a remonté l'erreur
            /// </summary>
            public Dictionary<DependencyItem, List<DependencyItem>> CurrentState { get; set; }
            

            public InvalidDependencyTreeException() { }
            public InvalidDependencyTreeException(string message) : base(message) { }
            public InvalidDependencyTreeException(string message, Exception inner) : base(message, inner) { }
            protected InvalidDependencyTreeException(System.Runtime.Serialization.SerializationInfo info,
                System.Runtime.Serialization.StreamingContext context)
                : base(info, context) { }
        }






        /// <summary>
        /// Représente un élément de dépendence dans l'arbre
        /// </summary>
        public class DependencyItem
        {
            /// <summary>
            /// Obtient ou définit l'élément enrégistré comme dépendence
            /// </summary>
            public virtual T Content { get; set; }

            public override string ToString()
            {
                // Completion items have default content, so a null content prints as empty text.
                if (this.Content == null) return "";
                return this.Content.ToString();
            }






            /// <summary>
            /// Initialise une nouvelle instance de la classe
            /// </summary>
            public DependencyItem(T content)
            {
                this.Content = content;
                this.Dependencies = new List<DependencyItem>();
            }






            /// <summary>
            /// Obtient une liste des dépendences informatives
            /// </summary>
            public virtual List<DependencyItem> Dependencies { get; protected set; }
        }






        /// <summary>
        /// Représente un élément de dépendence fantome utilisé à des fins de complétion
        /// </summary>
        public sealed class CompletionItem : DependencyItem
        {
            public CompletionItem() : base(default(T)) { }


            public override string ToString()
            {
                return "---- completion condition ----";
            }
        }
    }

}
