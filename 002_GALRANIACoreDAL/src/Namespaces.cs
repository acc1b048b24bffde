// Namespace that a file imports but takes no type from.
namespace GALRANIA.Core.DAL.Repositories { internal static class NamespaceMarker { } }
