// Part of the LZ4Sharp stand-in: raw LZ4 blocks (no header) through K4os.Compression.LZ4.
using System;
using K4os.Compression.LZ4;

namespace LZ4Sharp
{
    internal static class LZ4Block
    {
        public static byte[] Encode(byte[] source)
        {
            byte[] target = new byte[LZ4Codec.MaximumOutputSize(source.Length)];
            int length = LZ4Codec.Encode(source, 0, source.Length, target, 0, target.Length);
            Array.Resize(ref target, length);
            return target;
        }

        /// <summary>
        /// The decoded size is not stored in a raw block: the buffer grows fourfold until it fits.
        /// </summary>
        public static byte[] Decode(byte[] compressed)
        {
            int size = Math.Max(compressed.Length, 16);
            while (true)
            {
                size *= 4;
                byte[] target = new byte[size];
                int length = LZ4Codec.Decode(compressed, 0, compressed.Length, target, 0, target.Length);
                if (length >= 0)
                {
                    Array.Resize(ref target, length);
                    return target;
                }
                if (size > int.MaxValue / 8)
                {
                    throw new InvalidOperationException("LZ4 block is malformed");
                }
            }
        }
    }
}
