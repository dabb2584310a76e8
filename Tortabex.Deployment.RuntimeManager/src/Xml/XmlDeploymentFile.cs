/*
 * One entry in a runtime manifest: where a copied file lives, its length in bytes at install time
 * and whether it is loaded as an assembly. Each value is written as an XML attribute of a file
 * element.
 */
using System;
using System.Xml.Serialization;

namespace Tortabex.Deployment.RuntimeManager.Xml
{
    [Serializable]
    public class XmlDeploymentFile
    {
        private string absolutePath;
        private long size;
        private bool assembly;


        /// <summary>
        /// Holds the full path of the copy inside the runtime folder; Delete and LoadExact use it
        /// without combining it with any other path.
        /// </summary>
        [XmlAttribute("path")]
        public string AbsolutePath
        {
            get { return absolutePath; }
            set { absolutePath = value; }
        }
        [XmlAttribute("size")]
        public long Size
        {
            get { return size; }
            set { size = value; }
        }
        [XmlAttribute("assembly")]
        public bool Assembly
        {
            get { return assembly; }
            set { assembly = value; }
        }
    }
}
