/*
 * Tests the FastLZ and LZMA wrappers by compressing into a caller-sized buffer, trimming the
 * result to the reported length with Head, and decompressing it back. The two wrappers report
 * failure differently: FastLZ sets the output length to zero and raises nothing, while LZMA throws
 * CommonException with an error code.
 */
using System;
using System.Text;
using Pritatro.Common.Communication.CompressionWrapper;
using Pritatro.Common.CustomException;
using Xunit;

namespace Pritatro.Common.Communication.CompressionWrapper.Tests
{
    public class CompressionWrapperTests
    {
        /// <summary>
        /// 200 copies of the same line make the input highly repetitive, so both compressors are
        /// expected to shrink it to under a quarter.
        /// </summary>
        private static readonly byte[] Text = Encoding.ASCII.GetBytes(
            string.Concat(System.Linq.Enumerable.Repeat("<partition id=\"7\" block=\"codeplug\">0102030405</partition>\n", 200)));

        // Output buffer as the wrappers' callers size it: 5 percent more than the source + 10.
        private static byte[] OutBuffer(byte[] source)
        {
            // For a 1000-byte source this gives 1000 + 50 + 10 = 1060 bytes.
            return new byte[source.Length + source.Length / 20 + 10];
        }

        private static byte[] Head(byte[] data, uint length)
        {
            // The compressors write into an oversized buffer, so only the first length bytes form
            // the compressed block.
            byte[] head = new byte[length];
            Array.Copy(data, head, length);
            return head;
        }

        [Fact]
        public void FastLZ_CompressThenDecompressGivesTheInputBack()
        {
            byte[] compressed = OutBuffer(Text);
            uint compressedLen = 0;
            FastLZWrapper.DataCompress(Text, compressed, ref compressedLen);
            Assert.InRange(compressedLen, 1u, (uint)Text.Length / 4);

            byte[] block = Head(compressed, compressedLen);
            byte[] restored = new byte[Text.Length];
            uint restoredLen = 0;
            // The last argument is the largest output allowed, here equal to the original length.
            FastLZWrapper.DataDecompress(block, restored, ref restoredLen, Text.Length);
            Assert.Equal((uint)Text.Length, restoredLen);
            Assert.Equal(Text, restored);

            restored = new byte[Text.Length];
            // Decompression also succeeds when no limit is passed.
            FastLZWrapper.DataDecompress(block, restored, ref restoredLen);
            Assert.Equal(Text, restored);
        }

        [Fact]
        public void FastLZ_FailuresAreNotRaisedButLeaveOutLenZero()
        {
            byte[] compressed = OutBuffer(Text);
            uint len = 0;
            FastLZWrapper.DataCompress(Text, compressed, ref len);
            byte[] block = Head(compressed, len);

            // maxOut below the original length
            FastLZWrapper.DataDecompress(block, new byte[Text.Length], ref len, Text.Length - 1);
            Assert.Equal(0u, len);

            // output buffer too small for incompressible data
            byte[] noise = new byte[1000];
            new Random(3).NextBytes(noise);
            // The length is set to a nonzero value so the assertion shows that the wrapper itself
            // resets it to zero.
            len = 1;
            FastLZWrapper.DataCompress(noise, new byte[900], ref len);
            Assert.Equal(0u, len);
        }

        [Fact]
        public void LZMA_CompressThenDecompressGivesTheInputBack()
        {
            byte[] compressed = OutBuffer(Text);
            uint compressedLen = 0;
            LZMAWrapper.DataCompress(Text, compressed, ref compressedLen, 1 << 16);
            Assert.InRange(compressedLen, 14u, (uint)Text.Length / 4);

            byte[] restored;
            uint restoredLen = 0;
            // LZMA allocates the output array itself and returns it through out, so no output size
            // is passed in.
            LZMAWrapper.DataDecompress(Head(compressed, compressedLen), out restored, ref restoredLen);
            Assert.Equal((uint)Text.Length, restoredLen);
            Assert.Equal(Text, restored);
        }

        [Fact]
        public void LZMA_UsesTheCallersDictionarySize()
        {
            // a random block repeated at a distance of 8 KiB: only a dictionary that reaches back
            // that far finds the repeat
            byte[] data = new byte[16384];
            new Random(5).NextBytes(data);
            // The second 8 KiB is a copy of the first, so the only redundancy lies exactly 8192
            // bytes back.
            Array.Copy(data, 0, data, 8192, 8192);
            uint large = 0, small = 0;
            LZMAWrapper.DataCompress(data, OutBuffer(data), ref large, 1 << 16);
            LZMAWrapper.DataCompress(data, OutBuffer(data), ref small, 1 << 12);
            // With a 64 KiB window the copy is found, so the 16384 bytes shrink to little more
            // than the random half; a 4 KiB window cannot reach back that far and leaves the data
            // almost uncompressed.
            Assert.True(large < 9000, "64 KiB dictionary: " + large);
            Assert.True(small > 16000, "4 KiB dictionary: " + small);
        }

        [Fact]
        public void LZMA_CorruptOrCutInputGivesDecompressionFailed()
        {
            byte[] compressed = OutBuffer(Text);
            uint len = 0;
            LZMAWrapper.DataCompress(Text, compressed, ref len, 1 << 16);

            byte[] flipped = Head(compressed, len);
            // XOR with 0x5A flips bits in one byte of the compressed data; the other two cases
            // drop the last four bytes and pass five zero bytes.
            flipped[20] ^= 0x5A;
            byte[] cut = Head(compressed, len - 4);
            foreach (byte[] bad in new[] { flipped, cut, new byte[5] })
            {
                byte[] restored;
                uint restoredLen = 0;
                CommonException ex = Assert.Throws<CommonException>(() => LZMAWrapper.DataDecompress(bad, out restored, ref restoredLen));
                Assert.Equal(CommonErrorCode.DecompressionFailed, ex.ErrorCode);
            }
        }

        [Fact]
        public void LZMA_BlockThatDoesNotFitOrBadDictionaryGivesIncorrectArgument()
        {
            byte[] noise = new byte[1000];
            new Random(7).NextBytes(noise);
            uint len = 0;
            // Where FastLZ quietly reports zero, LZMA throws IncorrectArgument when the block does
            // not fit the output buffer.
            CommonException ex = Assert.Throws<CommonException>(() => LZMAWrapper.DataCompress(noise, new byte[900], ref len, 1 << 16));
            Assert.Equal(CommonErrorCode.IncorrectArgument, ex.ErrorCode);

            // A dictionary size of zero is refused with the same code.
            ex = Assert.Throws<CommonException>(() => LZMAWrapper.DataCompress(Text, OutBuffer(Text), ref len, 0));
            Assert.Equal(CommonErrorCode.IncorrectArgument, ex.ErrorCode);
        }
    }
}
