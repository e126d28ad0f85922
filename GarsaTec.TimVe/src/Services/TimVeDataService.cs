namespace GarsaTec.TimVe.Services
{
    /// <summary>
    /// The train search keeps nothing on disk: stations, seat types and recent routes are cached by
    /// ICommonDataService, and search results live only on their pages. Initialising therefore has
    /// nothing to load or clear.
    /// </summary>
    public class TimVeDataService : ITimVeDataService
    {
        public void InitCacheData(bool ClearCacheData)
        {
        }
    }
}
