using System;

namespace LZ4Sharp
{
    /// <summary>
    /// this class is specialized for 32-bits platforms
    /// </summary>
    public partial class LZ4Decompressor32 : ILZ4Decompressor
    {
        #region Defines


        /// <summary>
        /// One machine word on a 32-bit platform.
        /// </summary>
        private const int STEPSIZE = 4;

        private readonly sbyte[] m_DecArray =  new sbyte[] { 0, 3, 2, 3, 0, 0, 0, 0 };
        #endregion

        #region Decompress


        public void DecompressKnownSize(byte[] compressed, byte[] decompressed)
        {
            int length = DecompressKnownSize(compressed, decompressed, decompressed.Length);
        }

        /// <summary>
        /// Pins both arrays only for the duration of the call, so the pointer overload can work on
        /// them.
        /// </summary>
        public unsafe int DecompressKnownSize(byte[] compressed, byte[] decompressedBuffer, int decompressedSize)
        {
            fixed (byte* src = compressed)
            fixed (byte* dst = decompressedBuffer)
                return DecompressKnownSize(src, dst, decompressedSize);
        }

        public byte[] Decompress(byte[] compressed)
        {
            int lenDe = compressed.Length;

            //try decompress to a small buffer. if the buffer is too small try again
            int decodedBytes;
            byte[] decompressedBuffer;
            do
            {
                // The output buffer guess grows fourfold on each pass. A 100-byte input tries 400
                // bytes, then 1600, then 6400, until a decode fits.
                lenDe *= 4;
                decompressedBuffer = new byte[lenDe];

                decodedBytes = Decompress(compressed, decompressedBuffer, compressed.Length);
            } while (decodedBytes < 0 || decompressedBuffer.Length < decodedBytes);

            //copy to the right size buffer
            byte[] decompressed = new byte[decodedBytes];
            Buffer.BlockCopy(decompressedBuffer, 0, decompressed, 0, decompressed.Length);
            return decompressed;
        }

        public int Decompress(byte[] compressed, byte[] decompressedBuffer)
        {
            return Decompress(compressed, decompressedBuffer, compressed.Length);
        }

        /// <summary>
        /// compressedSize lets callers decode only a prefix of compressedBuffer.
        /// </summary>
        public unsafe int Decompress(byte[] compressedBuffer, byte[] decompressedBuffer, int compressedSize)
        {
            fixed (byte* src = compressedBuffer)
            fixed (byte* dst = decompressedBuffer)
                return Decompress(src, dst, compressedSize, decompressedBuffer.Length);
        }

        public unsafe int Decompress(byte[] compressedBuffer, int compressedPosition, byte[] decompressedBuffer, int decompressedPosition, int compressedSize)
        {
            // Taking element addresses makes the pointers start at the given offsets. A position
            // equal to or past the array length throws here.
            fixed (byte* src = &compressedBuffer[compressedPosition])
            fixed (byte* dst = &decompressedBuffer[decompressedPosition])
                return Decompress(src, dst, compressedSize, decompressedBuffer.Length);
        }
        #endregion
    }
}
