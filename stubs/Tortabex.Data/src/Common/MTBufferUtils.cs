// Part of the replacement of the outside library Tortabex.Data, written for this project.
using System.IO;

namespace System
{
    public static class MTBufferUtils
    {
        /// <summary>Copies from the current position until Read returns 0, never using Length.</summary>
        public static void CopyStreamsUnsized(Stream input, Stream output)
        {
            if (input == null)
                throw new ArgumentNullException("input");
            if (output == null)
                throw new ArgumentNullException("output");
            var buffer = new byte[81920];
            int n;
            while ((n = input.Read(buffer, 0, buffer.Length)) > 0)
                output.Write(buffer, 0, n);
        }
    }
}
