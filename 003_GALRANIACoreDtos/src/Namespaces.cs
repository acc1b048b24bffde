// Namespace that a file imports but takes no type from.
namespace GALRANIA.Core.Dtos.Models { internal static class NamespaceMarker { } }
