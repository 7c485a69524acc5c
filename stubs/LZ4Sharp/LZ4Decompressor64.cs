// Stand-in for LZ4Sharp's 64-bit decompressor (outside library): K4os.Compression.LZ4 does the work.
namespace LZ4Sharp
{
    public class LZ4Decompressor64 : ILZ4Decompressor
    {
        public byte[] Decompress(byte[] compressed)
        {
            return LZ4Block.Decode(compressed);
        }
    }
}
