// Stand-in for Unity's Unity.Collections package (UnsafeUtility), not available here.
namespace Unity.Collections.LowLevel.Unsafe
{
    public static unsafe class UnsafeUtility
    {
        public static void MemCpy(void* destination, void* source, long size) { System.Buffer.MemoryCopy(source, destination, size, size); }
    }
}
