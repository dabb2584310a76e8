/*
 * Root of a runtime manifest. It is serialized as a runtime element whose scalar properties are
 * attributes and whose files are the items of a files list. The manager creates one per version at
 * install time and reads and writes it only through the shared Serializer.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Tortabex.Deployment.RuntimeManager.Xml
{
    [Serializable]
    [XmlRoot("runtime")]
    public class XmlDeploymentRuntime
    {
        private string runtimeDirectory;
        private bool debug;
        private string version;
        private string author;
        private string company;
        private string url;


        /// <summary>
        /// A single XmlSerializer is built once in a static field and reused, since building one
        /// for a type is costly.
        /// </summary>
        public static XmlSerializer Serializer
        {
            get
            {
                return _Serializer;
            }
        }

        /// <summary>
        /// Folder that holds the copied files; InstallAsVersion adds symbol files to it and Delete
        /// removes it.
        /// </summary>
        [XmlAttribute("directory")]
        public string RuntimeDirectory
        {
            get { return runtimeDirectory; }
            set { runtimeDirectory = value; }
        }
        /// <summary>
        /// True once any .pdb belongs to the runtime; InstallAsVersion adds symbols only while it
        /// is false.
        /// </summary>
        [XmlAttribute("debug")]
        public bool Debug
        {
            get { return debug; }
            set { debug = value; }
        }
        /// <summary>
        /// Version text written at install time. The manager finds versions by manifest file name,
        /// not by this value.
        /// </summary>
        [XmlAttribute("version")]
        public string Version
        {
            get { return version; }
            set { version = value; }
        }
        [XmlAttribute("author")]
        public string Author
        {
            get { return author; }
            set { author = value; }
        }
        [XmlAttribute("company")]
        public string Company
        {
            get { return company; }
            set { company = value; }
        }
        [XmlAttribute("url")]
        public string Url
        {
            get { return url; }
            set { url = value; }
        }

        /// <summary>
        /// Get-only: XmlSerializer adds items to the existing list when reading, which is why the
        /// field is initialized where it is declared.
        /// </summary>
        [XmlArrayItem("file")]
        [XmlArray("files")]
        public List<XmlDeploymentFile> Files
        {
            get { return files; }
        }

        private List<XmlDeploymentFile> files = new List<XmlDeploymentFile>();


        private static XmlSerializer _Serializer = new XmlSerializer(typeof(XmlDeploymentRuntime));

    }
}
