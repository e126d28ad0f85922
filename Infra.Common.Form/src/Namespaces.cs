// Namespaces that other folders import although they use no type from them. A namespace exists in
// an assembly only through a type, so each holds one internal marker.

namespace Infra.Common.Constants
{
    /// <summary>Keeps the namespace Infra.Common.Constants present.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Infra.Common.Core.ViewModelBases
{
    /// <summary>Keeps the namespace Infra.Common.Core.ViewModelBases present.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Infra.Common.Droid.Services
{
    /// <summary>Keeps the namespace Infra.Common.Droid.Services present.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Infra.Common.Form.Core
{
    /// <summary>Keeps the namespace Infra.Common.Form.Core present.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Infra.Common.Form.Resources
{
    /// <summary>Keeps the namespace Infra.Common.Form.Resources present.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Infra.Common.Helper
{
    /// <summary>Keeps the namespace Infra.Common.Helper present.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Infra.Common.Interfaces
{
    /// <summary>Keeps the namespace Infra.Common.Interfaces present.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Infra.Common.Logger
{
    /// <summary>Keeps the namespace Infra.Common.Logger present.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Infra.Common.ModelEntity
{
    /// <summary>Keeps the namespace Infra.Common.ModelEntity present.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Infra.Common.Models
{
    /// <summary>Keeps the namespace Infra.Common.Models present.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Infra.Common.Parameters
{
    /// <summary>Keeps the namespace Infra.Common.Parameters present.</summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Infra.Common.Utils
{
    /// <summary>Keeps the namespace Infra.Common.Utils present.</summary>
    internal static class NamespaceMarker
    {
    }
}
