// Namespaces that other folders import although they use no type from them. A namespace exists in
// an assembly only through a type, so each holds one internal marker.

namespace GarsaTec.CheckOut.Models
{
    /// <summary>Keeps the namespace GarsaTec.CheckOut.Models present.</summary>
    internal static class NamespaceMarker
    {
    }
}
