namespace GarsaTec.TimVe.Services
{
    /// <summary>
    /// Local cache of the train search module.
    /// </summary>
    public interface ITimVeDataService
    {
        /// <summary>
        /// ClearCacheData chooses whether existing cached data is dropped while initialising.
        /// </summary>
        void InitCacheData(bool ClearCacheData);
    }
}
