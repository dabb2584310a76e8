// Part of the replacement of the outside library Tortabex.Data, written for this project.
using System.Collections.Generic;
using System.IO;

namespace Tortabex.Data
{
    /// <summary>A named element; setting Name renames it inside its parent.</summary>
    public interface IChildElement
    {
        string Name { get; set; }
    }

    /// <summary>
    /// A node of a database: children and properties (two separate name spaces), named fields and
    /// one unnamed value field. Names match ordinal case-insensitively.
    /// </summary>
    public interface IEntry : IChildElement
    {
        /// <summary>Child at a '/'-separated relative path; creates missing segments when canCreate.</summary>
        IEntry Child(string path, bool canCreate = true);
        bool TryGetChild(string name, out IEntry child);
        bool ChildExists(string name);
        /// <summary>Property sub-entry, created when missing; never a child.</summary>
        IEntry Property(string name);
        IEnumerable<string> GetChildNames();
        void ClearChildren();
        string FullPath { get; }
        string FullPathFrom(IEntry root, bool includeRoot);
        IField ValueField { get; }
        IField this[string fieldName, bool canCreate = true] { get; }
        bool FieldExists(string name);
        bool TryGetField(string name, out IField field);
        IEnumerable<string> GetFieldNames();
        void ClearFields();
    }

    /// <summary>A byte value, read and written typed or as a stream.</summary>
    public interface IField
    {
        T getValue<T>(T defaultValue);
        void setValue<T>(T value);
        Stream BlobStream { get; }
    }

    public interface IDatabase
    {
        bool EnsureSafeState { get; set; }
        long SourceSize { get; }
    }

    public enum DataStringEncoding
    {
        Unicode,
        UTF8_ZeroEnded
    }
}
