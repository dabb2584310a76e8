/*
 * Stores uninstaller settings as a trailer appended to an executable stream, and reads them back.
 * Write appends a V1 header with the product GUID, the action, the runtime version and an
 * administrator flag, then two 64-bit lengths: the header size and the total stream size. Read
 * finds those two lengths in the last 16 bytes and checks them against the stream length. It then
 * seeks back over the header and parses it, so the header must be written last and nothing may be
 * appended after it.
 */
using System;
using System.IO;
using System.Reflection;

namespace Tortabex.Deployment.OSAL.Windows.Uninstaller
{
    class UninstallerBinaryHeader
    {
        bool _IsAdministrator;

        public bool IsAdministrator
        {
            get { return _IsAdministrator; }
            set { _IsAdministrator = value; }
        }

        Version _RuntimeVersion;

        public Version RuntimeVersion
        {
            get { return _RuntimeVersion; }
            set { _RuntimeVersion = value; }
        }

        long _PayloadSize;

        public long PayloadSize
        {
            get { return _PayloadSize; }
            set { _PayloadSize = value; }
        }


        long _TotalSize;

        public long TotalSize
        {
            get { return _TotalSize; }
            set { _TotalSize = value; }
        }


        #region Header V1

        Guid _ProductGuid;

        public Guid ProductGuid
        {
            get { return _ProductGuid; }
            set { _ProductGuid = value; }
        }


        UnInstallerProductAction _ProductAction;

        public UnInstallerProductAction ProductAction
        {
            get { return _ProductAction; }
            set { _ProductAction = value; }
        }


        #endregion

        public void Write(Stream uninstaller)
        {

            // Appends after the existing content; TotalSize briefly holds the original length so
            // that the header size can be measured afterwards.
            uninstaller.Position = uninstaller.Length;

            TotalSize = uninstaller.Length;

            BinaryWriter bw = new BinaryWriter(uninstaller);

            #region Header V1

            byte[] bProductGuid = ProductGuid.ToByteArray();
            bw.Write(bProductGuid);
            bw.Write((int)ProductAction);
            bw.Write(RuntimeVersion.Major);
            bw.Write(RuntimeVersion.Minor);
            bw.Write(RuntimeVersion.Build);
            bw.Write(RuntimeVersion.Revision);
            bw.Write(IsAdministrator ? (byte)1 : (byte)0);
            #endregion

            // The V1 header is 16+4+16+1 = 37 bytes, so for a 1000-byte stream PayloadSize is 37
            // and TotalSize becomes 1000+37+16 = 1053, the final stream length that Read checks.
            PayloadSize = uninstaller.Length - TotalSize;
            TotalSize += PayloadSize + sizeof(long) + sizeof(long);

            bw.Write(PayloadSize);
            bw.Write(TotalSize);
            bw.Flush();

        }

        /// <summary>
        /// Reads the trailer from the running program's own executable file.
        /// </summary>
        public void Read()
        {
            Assembly assembly = Assembly.GetEntryAssembly();

            using (FileStream fs = new FileStream(assembly.Location, FileMode.Open, FileAccess.Read))
            {
                Read(fs);
            }
        }

        public void Read(Stream uninstaller)
        {
            if (uninstaller.Length < sizeof(long) + sizeof(long))
                throw new InvalidDataException("Flux trop court");

            uninstaller.Position = uninstaller.Length - sizeof(long) - sizeof(long);
            BinaryReader br = new BinaryReader(uninstaller);

            PayloadSize = br.ReadInt64();
            TotalSize = br.ReadInt64();

            // Rejects a stream that has no trailer or has content appended after it, because the
            // stored total must equal the actual length.
            if (!((uninstaller.Length == TotalSize) && (PayloadSize < TotalSize)))
                throw new InvalidDataException("Données invalides #1");



            uninstaller.Position = uninstaller.Length - sizeof(long) - sizeof(long) - PayloadSize;



            #region Header V1


            byte[] bProductGuid = br.ReadBytes(16);
            ProductGuid = new Guid(bProductGuid);
            ProductAction = (UnInstallerProductAction)br.ReadInt32();
            RuntimeVersion = new Version(
                br.ReadInt32(),
                br.ReadInt32(),
                br.ReadInt32(),
                br.ReadInt32());
            // Any byte other than 1 reads as false.
            IsAdministrator = br.ReadByte() == 1;
            #endregion

            // Checks that the parsed fields used exactly PayloadSize bytes and ended where the
            // trailer lengths begin.
            if (uninstaller.Position != uninstaller.Length - sizeof(long) - sizeof(long))
                throw new InvalidDataException("Données invalides #2");


        }
    }
}
