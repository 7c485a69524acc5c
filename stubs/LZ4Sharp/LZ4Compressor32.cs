// Stand-in for LZ4Sharp's 32-bit compressor (outside library): K4os.Compression.LZ4 does the work.
namespace LZ4Sharp
{
    public class LZ4Compressor32 : ILZ4Compressor
    {
        public byte[] Compress(byte[] source)
        {
            return LZ4Block.Encode(source);
        }
    }
}
