/*
 * Returns the 32-bit decompressor when IntPtr.Size is 4, and the 64-bit one otherwise.
 */
namespace LZ4Sharp
{
    public static class LZ4DecompressorFactory
    {
        static public ILZ4Decompressor CreateNew()
        {
            if (System.IntPtr.Size == 4)
            {
                return new LZ4Decompressor32();
            }
            return new LZ4Decompressor64();
        }
    }
}
