// Namespace that a file imports but takes no type from.
namespace GALRANIA.Core.Entities.EntityModels { internal static class NamespaceMarker { } }
