// Part of the replacement of the outside library Tortabex.Data, written for this project.
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;

namespace Tortabex.Data.Implementation
{
    /// <summary>
    /// The database of a document: an entry tree loaded from and saved to one XML file.
    /// Layout: root element with typeId/typeName/version; inside each entry <c>&lt;f n&gt;</c> fields,
    /// <c>&lt;v&gt;</c> the value field (base64), <c>&lt;p n&gt;</c> properties, <c>&lt;e n&gt;</c> children.
    /// </summary>
    internal sealed class DocumentDatabase : IDatabase
    {
        private const string FormatVersion = "1";

        public DocumentDatabase()
        {
            Root = new Entry(this);
        }

        public Entry Root { get; private set; }

        public bool EnsureSafeState { get; set; }

        public long SourceSize { get; private set; }

        /// <summary>Reads the whole file; the stored type GUID must equal <paramref name="typeId"/>.</summary>
        public static DocumentDatabase Load(string path, Guid typeId)
        {
            XDocument document;
            try
            {
                document = XDocument.Load(path);
            }
            catch (XmlException e)
            {
                throw new InvalidDataException("'" + path + "' is not a valid document.", e);
            }
            XElement root = document.Root;
            Guid stored;
            if (root == null || !Guid.TryParse((string)root.Attribute("typeId"), out stored) || stored != typeId)
                throw new InvalidDataException("'" + path + "' is not a document of type " + typeId.ToString("B") + ".");
            var database = new DocumentDatabase();
            ReadEntry(root, database.Root);
            database.SourceSize = new FileInfo(path).Length;
            return database;
        }

        /// <summary>Writes the whole tree to a temporary file beside <paramref name="path"/>, then replaces it.</summary>
        public void Save(string path, Guid typeId, string typeName)
        {
            var root = new XElement("document", new XAttribute("typeId", typeId.ToString("B")),
                new XAttribute("typeName", typeName ?? ""), new XAttribute("version", FormatVersion));
            WriteEntry(root, Root);
            string fullPath = Path.GetFullPath(path);
            string temp = Path.Combine(Path.GetDirectoryName(fullPath),
                Path.GetFileName(fullPath) + "." + Guid.NewGuid().ToString("N") + ".tmp");
            try
            {
                using (var stream = new FileStream(temp, FileMode.CreateNew, FileAccess.Write))
                {
                    new XDocument(root).Save(stream);
                    stream.Flush(true);
                }
                if (File.Exists(fullPath))
                    File.Replace(temp, fullPath, null);
                else
                    File.Move(temp, fullPath);
            }
            finally
            {
                if (File.Exists(temp))
                    File.Delete(temp);
            }
        }

        private static void ReadEntry(XElement element, Entry entry)
        {
            foreach (XElement item in element.Elements())
            {
                string name = (string)item.Attribute("n");
                switch (item.Name.LocalName)
                {
                    case "f":
                        entry.AddField(name).SetBytes(Convert.FromBase64String(item.Value));
                        break;
                    case "v":
                        ((Field)entry.ValueField).SetBytes(Convert.FromBase64String(item.Value));
                        break;
                    case "p":
                        ReadEntry(item, entry.AddProperty(name));
                        break;
                    case "e":
                        ReadEntry(item, entry.GetOrCreateChild(name));
                        break;
                }
            }
        }

        private static XElement WriteEntry(XElement element, Entry entry)
        {
            foreach (var field in entry.FieldItems())
                element.Add(new XElement("f", new XAttribute("n", field.Key), field.Value.ToBase64()));
            var value = (Field)entry.ValueField;
            if (value.Length > 0)
                element.Add(new XElement("v", value.ToBase64()));
            foreach (var property in entry.PropertyItems())
                element.Add(WriteEntry(new XElement("p", new XAttribute("n", property.Key)), property.Value));
            foreach (var child in entry.ChildItems())
                element.Add(WriteEntry(new XElement("e", new XAttribute("n", child.Key)), child.Value));
            return element;
        }
    }
}
