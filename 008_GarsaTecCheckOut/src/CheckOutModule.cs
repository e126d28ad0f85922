using Prism.Ioc;
using Prism.Modularity;
using Xamarin.Forms;

using GarsaTec.CheckOut.Views;

namespace GarsaTec.CheckOut
{
    /// <summary>
    /// Prism module for checkout; Prism calls OnInitialized after container registration.
    /// </summary>
    public class CheckOutModule : IModule
    {
        /// <summary>
        /// Intentionally empty: the module needs no start-up work.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
