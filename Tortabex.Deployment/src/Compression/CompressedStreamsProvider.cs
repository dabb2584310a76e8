/*
 * Copies one stream into another, either unchanged or through a GZip or Deflate codec chosen by
 * CompressionType. Compress and UnCompress check both streams for null and then dispatch on the
 * type. Each codec helper wraps the caller's compressed-side stream in UnCloseableStream and
 * builds the codec with leaveOpen set, so closing the codec finishes its data without closing the
 * caller's stream through it. All copying goes through MTBufferUtils.CopyStreamsUnsized, and the
 * caller keeps ownership of both streams.
 */
using Tortabex.Data.Common.Streams;
using Tortabex.Deployment.OSAL.IO.Compression;
using System;
using System.IO;
using System.IO.Compression;

namespace Tortabex.Deployment.Compression
{
    /// <summary>
    /// This class provides compression methods for object streams.
    /// </summary>
    public class CompressedStreamsProvider
    {
        public void Compress(Stream inStream, Stream outStream, CompressionType type)
        {
            if (inStream == null)
                throw new ArgumentNullException("inStream");
            if (outStream == null)
                throw new ArgumentNullException("outStream");

            switch (type)
            {
                case CompressionType.NoCompression:
                    MTBufferUtils.CopyStreamsUnsized(inStream, outStream);
                    break;
                case CompressionType.GZIP:
                    CompressGZIP(inStream, outStream);
                    break;
                case CompressionType.Deflate:
                    CompressDeflate(inStream, outStream);
                    break;
                default:
                    // An enum value outside the three handled cases, such as an integer cast to
                    // CompressionType, ends here with its text as the message.
                    throw new NotSupportedException(type.ToString());
            }
        }

        private void CompressDeflate(Stream inStream, Stream outStream)
        {
            outStream = new UnCloseableStream(outStream);
            DeflateStream ds = new DeflateStream(outStream, CompressionMode.Compress, true);
            MTBufferUtils.CopyStreamsUnsized(inStream, ds);
            // Close must follow the copy: a compressing DeflateStream writes its final block only
            // when closed, so skipping it would leave truncated output.
            ds.Flush();
            ds.Close();
        }

        private void CompressGZIP(Stream inStream, Stream outStream)
        {
            outStream = new UnCloseableStream(outStream);
            GZipStream gzs = new GZipStream(outStream, CompressionMode.Compress, true);
            MTBufferUtils.CopyStreamsUnsized(inStream, gzs);
            // As with Deflate, closing gzs writes the GZip trailer, and readers reject GZip data
            // without it.
            gzs.Flush();
            gzs.Close();
        }

        public void UnCompress(Stream inStream, Stream outStream, CompressionType type)
        {
            if (inStream == null)
                throw new ArgumentNullException("inStream");
            if (outStream == null)
                throw new ArgumentNullException("outStream");

            switch (type)
            {
                case CompressionType.NoCompression:
                    MTBufferUtils.CopyStreamsUnsized(inStream, outStream);
                    break;
                case CompressionType.GZIP:
                    UnCompressGZIP(inStream, outStream);
                    break;
                case CompressionType.Deflate:
                    UnCompressDeflate(inStream, outStream);
                    break;
                default:
                    throw new NotSupportedException(type.ToString());
            }
        }

        private void UnCompressDeflate(Stream inStream, Stream outStream)
        {
            inStream = new UnCloseableStream(inStream);
            // The input must be raw Deflate data, not GZip-framed; the plain bytes are copied to
            // outStream until the decompressor reports the end.
            DeflateStream gds = new DeflateStream(inStream, CompressionMode.Decompress, true);
            MTBufferUtils.CopyStreamsUnsized(gds, outStream);
            gds.Close();
        }

        private void UnCompressGZIP(Stream inStream, Stream outStream)
        {
            inStream = new UnCloseableStream(inStream);
            GZipStream gds = new GZipStream(inStream, CompressionMode.Decompress, true);
            MTBufferUtils.CopyStreamsUnsized(gds, outStream);
            gds.Close();
        }
    }
}
