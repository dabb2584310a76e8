using System;
using Tortabex.Data;
using Tortabex.Data.DataFormatProviders;
using System.IO;

namespace Tortabex.Deployment.OSAL.IO
{
	/// <summary>
	/// Data Format provider for <see cref="SystemPathItem"/> objects.
	/// </summary>
	public class SystemPathItemDataProvider : IDataFormatProvider
	{
		#region IDataFormatProvider Membres

		/// <summary>
		/// <see cref="IDataFormatProvider.FromStream(IDatabase, Stream)"/>
		/// </summary>
		public object FromStream(IDatabase caller, Stream source)
		{
            // Length needs a seekable stream. An empty stream reads back as null, matching what
            // ToStream writes for a null value.
            if (source.Length == 0) // not enougth data !!!
                return null;

            SystemPathItem result = new SystemPathItem();
            // Layout is one DirectoryType byte followed by the attributed string; it must stay in
            // step with ToStream.
            result.PathType = (DirectoryType)source.ReadByte();
            result.TargetPath = Data.DataFormatProviders.Providers.DatabaseStringWriter.ReadStringAttributed(source, 32768);

            return result;
		}

		/// <summary>
		/// <see cref="IDataFormatProvider.GetValueType()"/>
		/// </summary>
		public Type GetValueType()
		{
			return typeof(SystemPathItem);
		}

		/// <summary>
		/// <see cref="IDataFormatProvider.ToStream(IDatabase, Stream, object)"/>
		/// </summary>
		public void ToStream(IDatabase caller, Stream target, object value)
		{
            SystemPathItem objValue = (SystemPathItem)value;
            // A null value writes no bytes at all.
            if (objValue != null)
            {
                target.WriteByte((byte)objValue.PathType);
                Data.DataFormatProviders.Providers.DatabaseStringWriter.WriteStringAttributed(target, objValue.TargetPath, Tortabex.Data.DataStringEncoding.UTF8_ZeroEnded);
            }
		}

		#endregion
	}

    /// <summary>
    /// Represents an entry that contains infos about a system path
    /// and hints stating if it is either a "filesystem" path, a "registry" path
    /// or a "webservice" path.
    /// </summary>
    [DSAutoDataLayoutTypeAttribute(typeof(SystemPathItemDataProvider))] 
    public class SystemPathItem : IComparable<SystemPathItem>, IEquatable<SystemPathItem>
    {
        public SystemPathItem()
        {
        }

        public SystemPathItem(DirectoryType directoryType, string targetPath)
        {
            PathType = directoryType;
            TargetPath = targetPath;
        }
        #region private members
        private DirectoryType _PathType;
        private string _TargetPath;
        #endregion

        #region public methods
        /// <summary>
        /// Type of path that take place in the database.
        /// </summary>
        public DirectoryType PathType
        {
            get { return _PathType; }
            set { _PathType = value; }
        }

        /// <summary>
        /// The path stored into the database
        /// </summary>
        public string TargetPath
        {
            get { return _TargetPath; }
            set { _TargetPath = value; }
        }
        #endregion

        /// <summary>
        /// Display path and type information as a string value
        /// </summary>
        /// <returns>A string used to display path and path type as sringe value</returns>
        public override string ToString()
        {
            return String.Format("Path:{0} Type:{1}", TargetPath, PathType);
        }

        #region IComparable<SystemPathItem> Members

        /// <summary>
        /// <see cref="IComparable<SystemPathItem>.CompareTo(SystemPathItem)"/>
        /// </summary>
        public int CompareTo(SystemPathItem other)
        {
            // A null other sorts before any item.
            if (object.ReferenceEquals(other, null))
                return 1;

            // FileSystem items sort before Registry items. Within one type a shorter TargetPath
            // sorts first, with a null path counting as 0; paths of the same length compare by
            // their text, so "C:\a" sorts before "D:\b".
            if (PathType != DirectoryType.Registry)
            {
                if (other.PathType == DirectoryType.Registry)
                    return -1;

                string a = TargetPath ?? String.Empty;
                string b = other.TargetPath ?? String.Empty;

                return a.Length != b.Length ? a.Length.CompareTo(b.Length) : String.CompareOrdinal(a, b);
            }
            else
            {
                if (other.PathType != DirectoryType.Registry)
                    return 1;

                string a = TargetPath ?? String.Empty;
                string b = other.TargetPath ?? String.Empty;

                return a.Length != b.Length ? a.Length.CompareTo(b.Length) : String.CompareOrdinal(a, b);
            }
        }

        #endregion

        #region IEquatable<SystemPathItem> Members

        /// <summary>
        /// <see cref="IEquatable<SystemPathItem>.Equals(SystemPathItem)"/>
        /// </summary>
        public bool Equals(SystemPathItem other)
        {
            // Equal means same type and same path text.
            return CompareTo(other) == 0;
        } 

        #endregion
    }
}
