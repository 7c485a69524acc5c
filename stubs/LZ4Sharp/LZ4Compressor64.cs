// Stand-in for LZ4Sharp's 64-bit compressor (outside library): K4os.Compression.LZ4 does the work,
// so it writes the same blocks as LZ4Compressor32.
namespace LZ4Sharp
{
    public class LZ4Compressor64 : ILZ4Compressor
    {
        public byte[] Compress(byte[] source)
        {
            return LZ4Block.Encode(source);
        }
    }
}
