using Prism.Ioc;
using Prism.Modularity;

namespace GarsaTec.MyTicket
{
    public partial class MyTicketModule : IModule
    {
        /// <summary>
        /// Empty because this module needs no setup after the container is built.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
