/*
 * Pairs a media implementation with the Media record that describes it, so both travel together.
 * The constructor rejects null for either, and both properties are fixed once it returns.
 */
using Tortabex.Deployment.Package.Installers.Medias.Providers;
using Tortabex.Deployment.Package.Medias;
using System;

namespace Tortabex.Deployment.Installers.Medias
{
    public class MediaLoaderItem
    {
        private IMedia _Instance;

        public MediaLoaderItem(IMedia instance, Media info)
        {
            if (instance == null || info == null)
                throw new ArgumentNullException((info == null)?"info":"instance");
            Instance = instance;
            Informations = info;
        }

        public IMedia Instance
        {
            get { return _Instance; }
            private set { _Instance = value; }
        }

        private Media _Informations;

        public Media Informations
        {
            get { return _Informations; }
            private set { _Informations = value; }
        }
    }
}
