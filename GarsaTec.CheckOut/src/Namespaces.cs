// Namespaces that other folders import although they use no type from them. A namespace exists in
// an assembly only through a type, so each holds one internal marker.

namespace GarsaTec.CheckOut.Actors.DtoModels
{
    /// <summary>Keeps the namespace GarsaTec.CheckOut.Actors.DtoModels present.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace GarsaTec.CheckOut.Helpers
{
    /// <summary>Keeps the namespace GarsaTec.CheckOut.Helpers present.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace GarsaTec.CheckOut.Models
{
    /// <summary>Keeps the namespace GarsaTec.CheckOut.Models present.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace GarsaTec.CheckOut.XuatVe.Views
{
    /// <summary>Keeps the namespace GarsaTec.CheckOut.XuatVe.Views present.</summary>
    internal static class NamespaceMarker
    {
    }
}
