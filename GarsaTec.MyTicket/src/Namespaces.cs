// Namespaces that files of this folder import although they use no type from them. A namespace
// exists in an assembly only through a type, so each holds one internal marker.

namespace GarsaTec.MyTicket.Controls.Messages
{
    /// <summary>Keeps the namespace GarsaTec.MyTicket.Controls.Messages present.</summary>
    internal static class NamespaceMarker
    {
    }
}
