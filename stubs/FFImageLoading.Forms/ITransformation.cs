// Stand-in for the FFImageLoading package: the contract of a transformation applied to a loaded image.
namespace FFImageLoading.Work
{
    public interface ITransformation
    {
        /// <summary>Identifies the transformation and its settings (part of the cache key of the result).</summary>
        string Key { get; }
    }
}
