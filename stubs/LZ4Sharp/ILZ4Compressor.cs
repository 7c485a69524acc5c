// Stand-in for LZ4Sharp's compressor interface (outside library): what LZ4CompressorFactory hands out.
namespace LZ4Sharp
{
    public interface ILZ4Compressor
    {
        /// <summary>
        /// Compresses the whole array into one raw LZ4 block (no header).
        /// </summary>
        byte[] Compress(byte[] source);
    }
}
