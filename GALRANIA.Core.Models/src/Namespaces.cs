// Namespaces that files import but take no type from.
namespace GALRANIA.Core.Models.Models { internal static class NamespaceMarker { } }
namespace GALRANIA.Core.Models.Flight { internal static class NamespaceMarker { } }
namespace GALRANIA.Core.Models.BriefingMessage { internal static class NamespaceMarker { } }
