// Namespaces that files of this folder import although they use no type from them. A namespace
// exists in an assembly only through a type, so each holds one internal marker.

namespace GarsaTec.TimVe.Interfaces.Services
{
    /// <summary>Keeps the namespace GarsaTec.TimVe.Interfaces.Services present.</summary>
    internal static class NamespaceMarker
    {
    }
}
