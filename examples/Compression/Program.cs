/*
 * Round-trips a file through the LZMA or FastLZ wrapper and prints the sizes. It exits with 0 when
 * the restored bytes equal the source, 1 when they differ, and 2 on bad arguments.
 */
using System;
using System.IO;
using System.Linq;
using Pritatro.Common.Communication.CompressionWrapper;

namespace CompressionExample
{
    /// <summary>
    /// Compresses a file with LZMA or FastLZ, decompresses it again and reports the sizes.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2 || (args[0] != "lzma" && args[0] != "fastlz"))
            {
                Console.Error.WriteLine("usage: Compression.exe lzma|fastlz <file>");
                return 2;
            }
            // For a 1000-byte source the output buffer below is 1000 + 50 + 10 = 1060 bytes.
            byte[] source = File.ReadAllBytes(args[1]);
            // output buffer as the wrappers ask: 5 percent more than the source + 10
            byte[] compressed = new byte[source.Length + source.Length / 20 + 10];
            uint compressedLen = 0;
            byte[] restored;
            uint restoredLen = 0;
            if (args[0] == "lzma")
            {
                LZMAWrapper.DataCompress(source, compressed, ref compressedLen, 1 << 20);
                // Only the first compressedLen bytes of the oversized buffer are passed on, so the
                // unused zero tail never reaches the decompressor.
                LZMAWrapper.DataDecompress(compressed.Take((int)compressedLen).ToArray(), out restored, ref restoredLen);
            }
            else
            {
                FastLZWrapper.DataCompress(source, compressed, ref compressedLen);
                // FastLZ writes into a buffer the caller makes; it is sized to the source length,
                // which is also the last argument.
                restored = new byte[source.Length];
                FastLZWrapper.DataDecompress(compressed.Take((int)compressedLen).ToArray(), restored, ref restoredLen, source.Length);
            }
            // Both the reported length and the whole restored array must match the source.
            bool same = restoredLen == source.Length && restored.SequenceEqual(source);
            Console.WriteLine("{0}: {1} bytes, compressed {2} bytes, decompressed {3} bytes, {4}",
                args[0], source.Length, compressedLen, restoredLen, same ? "identical" : "DIFFERENT");
            return same ? 0 : 1;
        }
    }
}
