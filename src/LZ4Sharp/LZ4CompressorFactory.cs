/*
 * Picks the 32-bit compressor when pointers are 4 bytes wide, and the 64-bit one otherwise.
 */
namespace LZ4Sharp
{
    public static class LZ4CompressorFactory
    {
        public static ILZ4Compressor CreateNew()
        {
            if (System.IntPtr.Size == 4)
            {
                return new LZ4Compressor32();
            }
            return new LZ4Compressor64();
        }
    }
}
