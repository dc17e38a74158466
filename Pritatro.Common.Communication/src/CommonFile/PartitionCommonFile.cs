/*
 * Turns a PbaObject into .cmp bytes and back with BinaryWriter and BinaryReader. Serialize writes
 * three header bytes, then five length-prefixed strings, with null written as empty. It then
 * writes the partition count and each partition as id, length and bytes, in the SortedDictionary's
 * ascending id order. With a checksum, a SHA-256 of everything before it goes at the end.
 * Deserialize needs the same withChecksum setting. It checks and strips the last 32 bytes, then
 * reads the fields in the same order, skipping the header bytes rather than returning them.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Pritatro.Common.Communication.Pba;

namespace Pritatro.Common.Communication.CommonFile
{
    /// <summary>
    /// The .cmp codeplug file: header, the radio's valid info, the codeplug version and each
    /// partition (id, length, bytes), followed by a SHA-256 of all of it when a checksum is used.
    /// </summary>
    public class PartitionCommonFile
    {
        /// <summary>
        /// The size of a SHA-256 hash in bytes.
        /// </summary>
        private const int ChecksumLength = 32;

        private readonly bool m_WithChecksum;

        public PartitionCommonFile(bool withChecksum)
        {
            m_WithChecksum = withChecksum;
        }

        public byte[] Serialize(CodeplugCommFileHeader header, PbaObject pba)
        {
            using (var ms = new MemoryStream())
            {
                var writer = new BinaryWriter(ms);
                writer.Write(header.HeaderVer);
                writer.Write((byte)header.FullDelta);
                writer.Write((byte)header.Level);
                writer.Write(pba.DenaliValidInfo.ModelNumber ?? "");
                writer.Write(pba.DenaliValidInfo.SerialNumber ?? "");
                writer.Write(pba.DenaliValidInfo.RadioUuid ?? "");
                writer.Write(pba.DenaliValidInfo.CodeplugVersion ?? "");
                writer.Write(pba.CodeplugData.CPVersion ?? "");
                writer.Write(pba.CodeplugData.Partitions.Count);
                foreach (var partition in pba.CodeplugData.Partitions)
                {
                    writer.Write(partition.Key);
                    writer.Write(partition.Value.Length);
                    writer.Write(partition.Value);
                }
                // Flushing ensures ms holds every written byte before it is hashed.
                writer.Flush();
                if (m_WithChecksum)
                {
                    // The stream is positioned at its end, so the hash of all earlier bytes is
                    // appended as the final 32 bytes.
                    writer.Write(Checksum(ms.ToArray(), (int)ms.Length));
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Throws InvalidDataException when the checksum does not match, EndOfStreamException when
        /// the file is cut short.
        /// </summary>
        public PbaObject Deserialize(byte[] buffer)
        {
            var length = buffer.Length;
            if (m_WithChecksum)
            {
                length -= ChecksumLength;
                // A buffer shorter than the hash gives a negative length and is rejected here; for
                // example, 20 bytes gives -12 and throws InvalidDataException.
                if (length < 0 || !Checksum(buffer, length).SequenceEqual(buffer.Skip(length)))
                {
                    throw new InvalidDataException("Codeplug file checksum mismatch");
                }
            }
            // The reader is limited to the bytes before the checksum, so the body's fields are
            // never read out of the hash.
            using (var reader = new BinaryReader(new MemoryStream(buffer, 0, length)))
            {
                // Header: version, full or delta, info level.
                reader.ReadBytes(3);
                var pba = new PbaObject();
                pba.DenaliValidInfo.ModelNumber = reader.ReadString();
                pba.DenaliValidInfo.SerialNumber = reader.ReadString();
                pba.DenaliValidInfo.RadioUuid = reader.ReadString();
                pba.DenaliValidInfo.CodeplugVersion = reader.ReadString();
                pba.CodeplugData.CPVersion = reader.ReadString();
                var count = reader.ReadInt32();
                for (int i = 0; i < count; i++)
                {
                    var id = reader.ReadInt32();
                    // The inner ReadInt32 runs first, so the length prefix is consumed before the
                    // bytes; a repeated id keeps only the last content read.
                    pba.CodeplugData.Partitions[id] = reader.ReadBytes(reader.ReadInt32());
                }
                return pba;
            }
        }

        /// <summary>
        /// Only the first length bytes of buffer are hashed.
        /// </summary>
        private static byte[] Checksum(byte[] buffer, int length)
        {
            using (var sha = SHA256.Create())
            {
                return sha.ComputeHash(buffer, 0, length);
            }
        }
    }
}
