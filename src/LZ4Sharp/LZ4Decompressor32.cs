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
                return Decompress(src, dst, compressedSize, decompressedBuffer.Length - decompressedPosition);
        }

        /// <summary>
        /// Decodes exactly decompressedSize bytes; returns the compressed bytes read, or a negative
        /// number if the block is malformed.
        /// </summary>
        public unsafe int DecompressKnownSize(byte* compressed, byte* decompressedBuffer, int decompressedSize)
        {
            int read;
            int written = DecodeBlock(compressed, null, decompressedBuffer, decompressedSize, out read);
            return written == decompressedSize ? read : -1;
        }

        /// <summary>
        /// Decodes a whole raw block; returns the decoded bytes, or a negative number if the block
        /// is malformed or does not fit in maxDecompressedSize.
        /// </summary>
        public unsafe int Decompress(byte* compressed, byte* decompressedBuffer, int compressedSize, int maxDecompressedSize)
        {
            int read;
            return DecodeBlock(compressed, compressed + compressedSize, decompressedBuffer, maxDecompressedSize, out read);
        }

        /// <summary>
        /// Each sequence: a token (literal count high nibble, match length - 4 low nibble), the
        /// literals, a 2-byte little-endian offset back into the output, then the match. The last
        /// sequence has literals only. Without srcEnd, decoding stops when dstSize bytes are out.
        /// </summary>
        private unsafe int DecodeBlock(byte* src, byte* srcEnd, byte* dst, int dstSize, out int read)
        {
            byte* ip = src;
            byte* op = dst;
            byte* oend = dst + dstSize;
            read = -1;
            while (true)
            {
                if (srcEnd != null && ip >= srcEnd) return -1;
                int token = *ip++;
                int length = token >> 4;
                if (length == 15)
                {
                    int b;
                    do
                    {
                        if (srcEnd != null && ip >= srcEnd) return -1;
                        b = *ip++;
                        length += b;
                    } while (b == 255);
                }
                if (length > oend - op || (srcEnd != null && length > srcEnd - ip)) return -1;
                for (int i = 0; i < length; i++) *op++ = *ip++;
                if (srcEnd != null ? ip == srcEnd : op == oend) break;
                if (srcEnd != null && srcEnd - ip < 2) return -1;
                int offset = ip[0] | (ip[1] << 8);
                ip += 2;
                if (offset == 0 || offset > op - dst) return -1;
                length = token & 0x0F;
                if (length == 15)
                {
                    int b;
                    do
                    {
                        if (srcEnd != null && ip >= srcEnd) return -1;
                        b = *ip++;
                        length += b;
                    } while (b == 255);
                }
                length += 4;
                if (length > oend - op) return -1;
                // Byte by byte, so a match that overlaps the bytes it is writing repeats them.
                byte* match = op - offset;
                for (int i = 0; i < length; i++) *op++ = *match++;
            }
            read = (int)(ip - src);
            return (int)(op - dst);
        }
        #endregion
    }
}
