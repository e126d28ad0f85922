// Namespaces that other folders import although they use no type from them. A namespace exists in
// an assembly only through a type, so each holds one internal marker.

namespace GarsaTec.Common.AddDataToLocalType
{
    /// <summary>Keeps the namespace GarsaTec.Common.AddDataToLocalType present.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace GarsaTec.Common.Clients
{
    /// <summary>Keeps the namespace GarsaTec.Common.Clients present.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace GarsaTec.Common.Constants
{
    /// <summary>Keeps the namespace GarsaTec.Common.Constants present.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace GarsaTec.Common.Constants.Enums
{
    /// <summary>Keeps the namespace GarsaTec.Common.Constants.Enums present.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace GarsaTec.Common.Dto.Payment
{
    /// <summary>Keeps the namespace GarsaTec.Common.Dto.Payment present.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace GarsaTec.Common.Helpers.Converter
{
    /// <summary>Keeps the namespace GarsaTec.Common.Helpers.Converter present.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace GarsaTec.Common.IDataServices
{
    /// <summary>Keeps the namespace GarsaTec.Common.IDataServices present.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace GarsaTec.Common.ServiceGate
{
    /// <summary>Keeps the namespace GarsaTec.Common.ServiceGate present.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace GarsaTec.Common.TimVe.Model
{
    /// <summary>Keeps the namespace GarsaTec.Common.TimVe.Model present.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace GarsaTec.Common.ViewModels
{
    /// <summary>Keeps the namespace GarsaTec.Common.ViewModels present.</summary>
    internal static class NamespaceMarker
    {
    }
}
