/*
 * Contract for one operation that re-initialises the running app.
 */
namespace GarsaTec.Initialization.Services
{
    public interface IInitAppService
    {
        void ReInitApp();
    }
}
