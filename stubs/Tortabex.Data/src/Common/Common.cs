// Part of the replacement of the outside library Tortabex.Data, written for this project.
using System;
using System.IO;

namespace Tortabex.Data.Common.Exceptions
{
    /// <summary>Thrown when a read-only document or object is asked to change persistently.</summary>
    public class ReadOnlyException : InvalidOperationException
    {
        public ReadOnlyException(string message)
            : base(message)
        {
        }
    }
}

namespace Tortabex.Data.Common.Streams
{
    /// <summary>Scratch files in a stable temporary folder.</summary>
    public static class TemporaryStream
    {
        /// <summary>A seekable read/write scratch stream whose file is deleted when it is disposed.</summary>
        public static Stream Create()
        {
            string path = GenerateTempFileName(Path.Combine(TempDirectoryName, Guid.NewGuid().ToString("N") + ".tmp"));
            return new FileStream(path, FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 4096, FileOptions.DeleteOnClose);
        }

        /// <summary>%TEMP%\Tortabex, created if missing.</summary>
        public static string TempDirectoryName
        {
            get
            {
                string path = Path.Combine(Path.GetTempPath(), "Tortabex");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>The template itself if free, else the first free "name.N.ext" beside it.</summary>
        public static string GenerateTempFileName(string template)
        {
            if (string.IsNullOrEmpty(template))
                throw new ArgumentNullException("template");
            string directory = Path.GetDirectoryName(template) ?? "";
            string name = Path.GetFileNameWithoutExtension(template);
            string extension = Path.GetExtension(template);
            string candidate = template;
            for (int n = 1; File.Exists(candidate) || Directory.Exists(candidate); n++)
                candidate = Path.Combine(directory, name + "." + n + extension);
            return candidate;
        }
    }

    /// <summary>Forwards everything to the inner stream; Close and Dispose only flush it.</summary>
    public class UnCloseableStream : Stream
    {
        private readonly Stream inner;

        public UnCloseableStream(Stream inner)
        {
            if (inner == null)
                throw new ArgumentNullException("inner");
            this.inner = inner;
        }

        public override bool CanRead { get { return inner.CanRead; } }
        public override bool CanSeek { get { return inner.CanSeek; } }
        public override bool CanWrite { get { return inner.CanWrite; } }
        public override long Length { get { return inner.Length; } }

        public override long Position
        {
            get { return inner.Position; }
            set { inner.Position = value; }
        }

        public override void Flush()
        {
            inner.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return inner.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            inner.Write(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return inner.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            inner.SetLength(value);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && inner.CanWrite)
                inner.Flush();
            base.Dispose(disposing);
        }
    }
}
