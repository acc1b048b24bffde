// Namespaces that files import but take no type from.
namespace GALRANIA.Core.Services.Models { internal static class NamespaceMarker { } }
