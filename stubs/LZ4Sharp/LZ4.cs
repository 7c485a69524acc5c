// Stand-in for LZ4Sharp's static entry point (outside library): decodes a raw LZ4 block.
namespace LZ4Sharp
{
    public static class LZ4
    {
        private static readonly ILZ4Decompressor _decompressor = new LZ4Decompressor64();

        public static byte[] Decompress(byte[] compressed)
        {
            return _decompressor.Decompress(compressed);
        }
    }
}
