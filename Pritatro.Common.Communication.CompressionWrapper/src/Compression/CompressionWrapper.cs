using System;
using System.IO;
using K4os.Compression.LZ4;
using SharpCompress.Compressors.LZMA;

namespace Compression
{
    /// <summary>
    /// Compression library behind FastLZWrapper and LZMAWrapper.
    /// FastLZ: no package serves the FastLZ format for .NET Framework, so the FastLZ entry points hand the
    /// work on to LZ4 (K4os.Compression.LZ4), an LZ77 block codec of the same kind; its blocks are LZ4 blocks,
    /// not FastLZ ones.
    /// LZMA: SharpCompress; the block is laid out like a .lzma file: 5 property bytes, the uncompressed
    /// length (8 bytes, little endian), then the LZMA stream.
    /// </summary>
    public static class CompressionWrapper
    {
        private const int LzmaPropertiesSize = 5;
        private const int LzmaHeaderSize = LzmaPropertiesSize + 8;

        /// <summary>
        /// Compresses sourceData into outData (sized 5 percent more than sourceData + 10);
        /// outLen is the compressed length, 0 when it does not fit.
        /// </summary>
        public static void DataCompressFastLZ(byte[] sourceData, byte[] outData, ref uint outLen)
        {
            int length = LZ4Codec.Encode(sourceData, 0, sourceData.Length, outData, 0, outData.Length);
            outLen = length > 0 ? (uint)length : 0;
        }

        /// <summary>
        /// Decompresses sourceData into outData, writing at most maxOut bytes;
        /// outLen is the decompressed length, 0 when the data is corrupt or does not fit.
        /// </summary>
        public static void DataDecompressFastLZ(byte[] sourceData, byte[] outData, ref uint outLen, int maxOut)
        {
            int length = LZ4Codec.Decode(sourceData, 0, sourceData.Length, outData, 0, Math.Min(maxOut, outData.Length));
            outLen = length > 0 ? (uint)length : 0;
        }

        /// <summary>
        /// Decompresses sourceData into outData, bounded by the length of outData.
        /// </summary>
        public static void DataDecompressFastLZ(byte[] sourceData, byte[] outData, ref uint outLen)
        {
            DataDecompressFastLZ(sourceData, outData, ref outLen, outData.Length);
        }

        /// <summary>
        /// Compresses sourceData into outData with the given dictionary size; outLen is the length of the block.
        /// Returns false when the dictionary size is invalid or the block does not fit in outData.
        /// </summary>
        public static bool DataCompressLZMA(byte[] sourceData, byte[] outData, ref uint outLen, int dictSize)
        {
            try
            {
                MemoryStream output = new MemoryStream(outData, LzmaHeaderSize, outData.Length - LzmaHeaderSize);
                byte[] properties;
                using (LzmaStream lzma = new LzmaStream(new LzmaEncoderProperties(false, dictSize), false, output))
                {
                    lzma.Write(sourceData, 0, sourceData.Length);
                    properties = lzma.Properties;
                }
                Buffer.BlockCopy(properties, 0, outData, 0, LzmaPropertiesSize);
                Buffer.BlockCopy(BitConverter.GetBytes((long)sourceData.Length), 0, outData, LzmaPropertiesSize, 8);
                outLen = (uint)(LzmaHeaderSize + output.Position);
                return true;
            }
            catch (Exception)
            {
                outLen = 0;
                return false;
            }
        }

        /// <summary>
        /// Decompresses a block made by DataCompressLZMA into a new outData; outLen is its length.
        /// Returns false when the block is corrupt or cut short.
        /// </summary>
        public static bool DataDecompressLZMA(byte[] sourceData, out byte[] outData, ref uint outLen)
        {
            outData = null;
            outLen = 0;
            try
            {
                byte[] properties = new byte[LzmaPropertiesSize];
                Buffer.BlockCopy(sourceData, 0, properties, 0, LzmaPropertiesSize);
                long length = BitConverter.ToInt64(sourceData, LzmaPropertiesSize);
                byte[] data = new byte[length];
                MemoryStream input = new MemoryStream(sourceData, LzmaHeaderSize, sourceData.Length - LzmaHeaderSize);
                int read = 0;
                using (LzmaStream lzma = new LzmaStream(properties, input, input.Length, length))
                {
                    int count;
                    while (read < data.Length && (count = lzma.Read(data, read, data.Length - read)) > 0)
                    {
                        read += count;
                    }
                }
                if (read != data.Length)
                {
                    return false;
                }
                outData = data;
                outLen = (uint)read;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
