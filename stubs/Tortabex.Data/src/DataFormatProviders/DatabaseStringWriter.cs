// Part of the replacement of the outside library Tortabex.Data, written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Tortabex.Data.DataFormatProviders.Providers
{
    /// <summary>
    /// Strings with a one-byte header: 0 = null; 1 = Unicode (int32 char count, UTF-16LE);
    /// 2 = UTF8_ZeroEnded (UTF-8 bytes, then 0x00).
    /// </summary>
    public static class DatabaseStringWriter
    {
        private const byte NullString = 0, UnicodeString = 1, Utf8String = 2;

        /// <summary>Reads one attributed string; longer than <paramref name="maxLength"/> chars throws <see cref="InvalidDataException"/>.</summary>
        public static string ReadStringAttributed(Stream source, long maxLength)
        {
            if (source == null)
                throw new ArgumentNullException("source");
            int attribute = source.ReadByte();
            switch (attribute)
            {
                case -1:
                    throw new EndOfStreamException();
                case NullString:
                    return null;
                case UnicodeString:
                    var header = new byte[4];
                    ReadExactly(source, header);
                    int count = BitConverter.ToInt32(header, 0);
                    if (count < 0 || count > maxLength)
                        throw new InvalidDataException("Invalid string length " + count + ".");
                    var chars = new byte[count * 2L];
                    ReadExactly(source, chars);
                    return Encoding.Unicode.GetString(chars);
                case Utf8String:
                    var bytes = new List<byte>();
                    int b;
                    while ((b = source.ReadByte()) > 0)
                        bytes.Add((byte)b);
                    string text = Encoding.UTF8.GetString(bytes.ToArray());
                    if (text.Length > maxLength)
                        throw new InvalidDataException("Invalid string length " + text.Length + ".");
                    return text;
                default:
                    throw new InvalidDataException("Unknown string attribute " + attribute + ".");
            }
        }

        public static void WriteStringAttributed(Stream target, string value, DataStringEncoding encoding)
        {
            if (target == null)
                throw new ArgumentNullException("target");
            if (value == null)
            {
                target.WriteByte(NullString);
                return;
            }
            byte[] bytes;
            if (encoding == DataStringEncoding.UTF8_ZeroEnded)
            {
                target.WriteByte(Utf8String);
                bytes = Encoding.UTF8.GetBytes(value + "\0");
            }
            else
            {
                target.WriteByte(UnicodeString);
                target.Write(BitConverter.GetBytes(value.Length), 0, 4);
                bytes = Encoding.Unicode.GetBytes(value);
            }
            target.Write(bytes, 0, bytes.Length);
        }

        internal static void ReadExactly(Stream source, byte[] buffer)
        {
            int done = 0, n;
            while (done < buffer.Length && (n = source.Read(buffer, done, buffer.Length - done)) > 0)
                done += n;
            if (done < buffer.Length)
                throw new EndOfStreamException();
        }
    }
}
