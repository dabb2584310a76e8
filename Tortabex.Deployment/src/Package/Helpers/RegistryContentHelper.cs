/*
 * Reads and writes registry-style values to streams according to their value kind, and keeps that
 * kind as a ValueKind field on a properties entry. Strings and expand strings use the attributed
 * database string form. Binary data is copied as raw bytes. DWord, QWord and multi-string values
 * go through the system data format providers for int, long and string arrays. ReadValue needs the
 * same kind that WriteValue used, and GetValueKind returns what SetValueKind stored. Unknown and
 * unlisted kinds throw NotSupportedException in both directions.
 */
using Tortabex.Deployment.Package.Objects;
using Tortabex.Data;
using Tortabex.Data.DataFormatProviders;
using Tortabex.Data.DataFormatProviders.Providers;
using System;
using System.IO;

namespace Tortabex.Deployment.Package.Helpers
{
    public class RegistryContentHelper
    {
        public RegistryValueKind GetValueKind(IEntry data_properties)
        {
            // A missing field yields Unknown, which both ReadValue and WriteValue reject with
            // NotSupportedException.
            if (data_properties.FieldExists("ValueKind"))
            {
                return data_properties["ValueKind"].getValue<RegistryValueKind>(RegistryValueKind.Unknown);
            }
            else return RegistryValueKind.Unknown;
        }

        public void SetValueKind(IEntry data_properties, RegistryValueKind kind)
        {
            data_properties["ValueKind"].setValue<RegistryValueKind>(kind);
        }

        public object ReadValue(Stream source, RegistryValueKind kind)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            switch (kind)
            {
                case RegistryValueKind.String:
                case RegistryValueKind.ExpandString:
                    return DatabaseStringWriter.ReadStringAttributed(source, 32768L);
                case RegistryValueKind.Binary:
                    // The array is sized to source.Length, so the value is taken to be the whole
                    // stream from its start. The stream must support Length, and bytes past an
                    // early end of stream stay zero.
                    byte[] data = new byte[source.Length];
                    // Read may return fewer bytes than asked, so it is called until the array is full.
                    int read = 0, count;
                    while (read < data.Length && (count = source.Read(data, read, data.Length - read)) > 0)
                        read += count;
                    return data;
                case RegistryValueKind.DWord:
                    // The boxed result is cast to the exact type, so a provider returning another
                    // type throws InvalidCastException.
                    return (int)DataFormatsManager.SystemManager.GetFormatProvider(typeof(int)).FromStream(null, source);
                case RegistryValueKind.MultiString:
                    return (string[])DataFormatsManager.SystemManager.GetFormatProvider(typeof(string[])).FromStream(null, source);
                case RegistryValueKind.QWord:
                    return (long)DataFormatsManager.SystemManager.GetFormatProvider(typeof(long)).FromStream(null, source);
                case RegistryValueKind.Unknown:
                default:
                    throw new NotSupportedException(kind.ToString());
            }
        }

        public void WriteValue(Stream target, RegistryValueKind kind, object value)
        {
            if (target == null)
                throw new ArgumentNullException("target");
            switch (kind)
            {
                case RegistryValueKind.String:
                case RegistryValueKind.ExpandString:
                    // Strings are always written as Unicode. ExpandString is written in the same
                    // form, so only the stored ValueKind tells the two kinds apart.
                    DatabaseStringWriter.WriteStringAttributed(target, (string)value, DataStringEncoding.Unicode);
                    break;
                case RegistryValueKind.Binary:
                    // value must be the exact type for its kind, such as byte[] for Binary or int
                    // for DWord, or the cast throws. A null value fails here or on the unboxing
                    // casts below.
                    byte[] data = (byte[])value;
                    target.Write(data, 0, data.Length);
                    break;
                case RegistryValueKind.DWord:
                    DataFormatsManager.SystemManager.GetFormatProvider(typeof(int)).ToStream(null, target, (int)value);
                    break;
                case RegistryValueKind.MultiString:
                    DataFormatsManager.SystemManager.GetFormatProvider(typeof(string[])).ToStream(null, target, (string[])value);
                    break;
                case RegistryValueKind.QWord:
                    DataFormatsManager.SystemManager.GetFormatProvider(typeof(long)).ToStream(null, target, (long)value);
                    break;
                case RegistryValueKind.Unknown:
                default:
                    throw new NotSupportedException(kind.ToString());
            }
        }
    }
}
