using System.Threading.Tasks;

namespace Infra.Common.Helpers
{
    /// <summary>
    /// A binding context that can load its data again on request.
    /// </summary>
    public interface IReloadSource
    {
        Task ReloadData();
    }
}
