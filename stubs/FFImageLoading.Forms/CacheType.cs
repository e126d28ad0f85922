// Stand-in for the FFImageLoading package: the caches an image can be kept in.
namespace FFImageLoading.Cache
{
    public enum CacheType
    {
        Memory,
        Disk,
        All,
        None
    }
}
