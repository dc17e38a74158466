using Pritatro.Common.CustomException;

namespace Pritatro.Common.Communication.CompressionWrapper
{
    /// <summary>
    /// LZMACompress Wrapper Class
    /// </summary>
    public static class LZMAWrapper
    {
        /// <summary>
        /// Compress given sourceData using LZMA compression
        /// </summary>
        /// <param name="sourceData">source data to compress</param>        
        /// <param name="outData">compressed data (must be 5 percent more than source_data length + 10)</param>        
        /// <param name="outLen">length of outputData</param>
        public static void DataCompress(byte[] sourceData, byte[] outData, ref uint outLen, int dictSize)
        {
            if (!Compression.CompressionWrapper.DataCompressLZMA(sourceData, outData, ref outLen, dictSize))
            {
                // A false result from LZMA compression is reported as an incorrect argument rather
                // than a compression error, so callers must catch IncorrectArgument for this case.
                throw new CommonException(CommonErrorCode.IncorrectArgument);
            }
        }

        /// <summary>
        /// To uncompress given sourceData using LZMA compression
        /// </summary>
        /// <param name="sourceData">Original Data</param>
        /// <param name="outData">Uncompressed Data</param>
        /// <param name="outLen">length of outputData</param>
        public static void DataDecompress(byte[] sourceData, out byte[] outData, ref uint outLen)
        {
            // Unlike compression, the library allocates outData here; the caller supplies no
            // buffer.
            if (!Compression.CompressionWrapper.DataDecompressLZMA(sourceData, out outData, ref outLen))
            {
                // A false result raises DecompressionFailed, distinct from the compression error
                // code.
                throw new CommonException(CommonErrorCode.DecompressionFailed);
            }
        }
    }
}
