// Part of the replacement of the outside library Tortabex.Data, written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using Tortabex.Data.DataFormatProviders;
using Tortabex.Data.DataFormatProviders.Providers;

namespace Tortabex.Data.Implementation
{
    internal static class BuiltInProviders
    {
        public static Dictionary<Type, IDataFormatProvider> Create()
        {
            var providers = new Dictionary<Type, IDataFormatProvider>();
            Action<IDataFormatProvider> add = p => providers.Add(p.GetValueType(), p);
            add(new FixedProvider(typeof(bool), 1, b => b[0] != 0, v => new[] { (byte)((bool)v ? 1 : 0) }));
            add(new FixedProvider(typeof(byte), 1, b => b[0], v => new[] { Convert.ToByte(v) }));
            add(new FixedProvider(typeof(sbyte), 1, b => (sbyte)b[0], v => new[] { (byte)Convert.ToSByte(v) }));
            add(new FixedProvider(typeof(short), 2, b => BitConverter.ToInt16(b, 0), v => BitConverter.GetBytes(Convert.ToInt16(v))));
            add(new FixedProvider(typeof(ushort), 2, b => BitConverter.ToUInt16(b, 0), v => BitConverter.GetBytes(Convert.ToUInt16(v))));
            add(new FixedProvider(typeof(int), 4, b => BitConverter.ToInt32(b, 0), v => BitConverter.GetBytes(Convert.ToInt32(v))));
            add(new FixedProvider(typeof(uint), 4, b => BitConverter.ToUInt32(b, 0), v => BitConverter.GetBytes(Convert.ToUInt32(v))));
            add(new FixedProvider(typeof(long), 8, b => BitConverter.ToInt64(b, 0), v => BitConverter.GetBytes(Convert.ToInt64(v))));
            add(new FixedProvider(typeof(ulong), 8, b => BitConverter.ToUInt64(b, 0), v => BitConverter.GetBytes(Convert.ToUInt64(v))));
            add(new FixedProvider(typeof(Guid), 16, b => new Guid(b), v => ((Guid)v).ToByteArray()));
            add(new FixedProvider(typeof(DateTime), 8, b => DateTime.FromBinary(BitConverter.ToInt64(b, 0)),
                v => BitConverter.GetBytes(((DateTime)v).ToBinary())));
            add(new StringProvider());
            add(new StringArrayProvider());
            add(new VersionProvider());
            return providers;
        }
    }

    /// <summary>
    /// Fixed-width little-endian value. Reads take only the bytes they need (a shorter field is
    /// zero-padded), so a long read back as int keeps its low half.
    /// </summary>
    internal sealed class FixedProvider : IDataFormatProvider
    {
        private readonly Type type;
        private readonly int size;
        private readonly Func<byte[], object> decode;
        private readonly Func<object, byte[]> encode;

        public FixedProvider(Type type, int size, Func<byte[], object> decode, Func<object, byte[]> encode)
        {
            this.type = type;
            this.size = size;
            this.decode = decode;
            this.encode = encode;
        }

        public object FromStream(IDatabase caller, Stream source)
        {
            var bytes = new byte[size];
            int done = 0, n;
            while (done < size && (n = source.Read(bytes, done, size - done)) > 0)
                done += n;
            return decode(bytes);
        }

        public void ToStream(IDatabase caller, Stream target, object value)
        {
            byte[] bytes = encode(value);
            target.Write(bytes, 0, bytes.Length);
        }

        public Type GetValueType()
        {
            return type;
        }
    }

    internal sealed class StringProvider : IDataFormatProvider
    {
        public object FromStream(IDatabase caller, Stream source)
        {
            return DatabaseStringWriter.ReadStringAttributed(source, int.MaxValue);
        }

        public void ToStream(IDatabase caller, Stream target, object value)
        {
            DatabaseStringWriter.WriteStringAttributed(target, (string)value, DataStringEncoding.Unicode);
        }

        public Type GetValueType()
        {
            return typeof(string);
        }
    }

    /// <summary>int32 count (-1 = null), then one attributed string per item.</summary>
    internal sealed class StringArrayProvider : IDataFormatProvider
    {
        public object FromStream(IDatabase caller, Stream source)
        {
            var header = new byte[4];
            DatabaseStringWriter.ReadExactly(source, header);
            int count = BitConverter.ToInt32(header, 0);
            if (count < 0)
                return null;
            var items = new string[count];
            for (int i = 0; i < count; i++)
                items[i] = DatabaseStringWriter.ReadStringAttributed(source, int.MaxValue);
            return items;
        }

        public void ToStream(IDatabase caller, Stream target, object value)
        {
            var items = (string[])value;
            target.Write(BitConverter.GetBytes(items == null ? -1 : items.Length), 0, 4);
            if (items != null)
            {
                foreach (string item in items)
                    DatabaseStringWriter.WriteStringAttributed(target, item, DataStringEncoding.Unicode);
            }
        }

        public Type GetValueType()
        {
            return typeof(string[]);
        }
    }

    /// <summary>Attributed string of Version.ToString(); null writes nothing and an empty stream reads null.</summary>
    internal sealed class VersionProvider : IDataFormatProvider
    {
        public object FromStream(IDatabase caller, Stream source)
        {
            if (source.CanSeek && source.Position >= source.Length)
                return null;
            string text = DatabaseStringWriter.ReadStringAttributed(source, int.MaxValue);
            return text == null ? null : new Version(text);
        }

        public void ToStream(IDatabase caller, Stream target, object value)
        {
            if (value != null)
                DatabaseStringWriter.WriteStringAttributed(target, value.ToString(), DataStringEncoding.Unicode);
        }

        public Type GetValueType()
        {
            return typeof(Version);
        }
    }

    /// <summary>An enum through the provider of its underlying integral type.</summary>
    internal sealed class EnumProvider : IDataFormatProvider
    {
        private readonly Type enumType;
        private readonly IDataFormatProvider underlying;

        public EnumProvider(Type enumType, IDataFormatProvider underlying)
        {
            this.enumType = enumType;
            this.underlying = underlying;
        }

        public object FromStream(IDatabase caller, Stream source)
        {
            return Enum.ToObject(enumType, underlying.FromStream(caller, source));
        }

        public void ToStream(IDatabase caller, Stream target, object value)
        {
            underlying.ToStream(caller, target, value);
        }

        public Type GetValueType()
        {
            return enumType;
        }
    }
}
