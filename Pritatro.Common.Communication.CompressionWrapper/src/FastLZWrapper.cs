namespace Pritatro.Common.Communication.CompressionWrapper
{
    /// <summary>
    /// FastLZCompress Wrapper Class
    /// </summary>
    public static class FastLZWrapper
    {
        /// <summary>
        /// Compress given sourceData using FastLZ
        /// </summary>
        /// <param name="sourceData">source data to compress</param>        
        /// <param name="outData">compressed data (must be 5 percent more than source_data length + 10)</param>        
        /// <param name="outLen">length of outputData</param>        
        public static void DataCompress(byte[] sourceData, byte[] outData, ref uint outLen)
        {
            // Forwards straight to the shared library with no result check, so any failure there
            // is not raised here; outLen carries the result length back by reference.
            Compression.CompressionWrapper.DataCompressFastLZ(sourceData, outData, ref outLen);
        }

        /// <summary>
        ///  Decompress given sourceData using FastLZ
        /// </summary>
        public static void DataDecompress(byte[] sourceData, byte[] outData, ref uint outLen, int maxOut)
        {
            // The maxOut overload passes an output limit through to the library alongside outData.
            Compression.CompressionWrapper.DataDecompressFastLZ(sourceData, outData, ref outLen, maxOut);
        }

        /// <summary>
        /// Decompress given sourceData using FastLZ
        /// </summary>
        public static void DataDecompress(byte[] sourceData, byte[] outData, ref uint outLen)
        {
            // Same as above but without maxOut, so the library decides the output bound on its
            // own.
            Compression.CompressionWrapper.DataDecompressFastLZ(sourceData, outData, ref outLen);
        }

    }
}
