// Stand-in for LZ4Sharp's decompressor interface (outside library): what LZ4DecompressorFactory hands
// out; the game's LZ4Decompressor32 implements it.
namespace LZ4Sharp
{
    public interface ILZ4Decompressor
    {
        /// <summary>
        /// Decodes one raw LZ4 block (no header) of unknown decoded size.
        /// </summary>
        byte[] Decompress(byte[] compressed);
    }
}
