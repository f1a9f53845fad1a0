// Namespaces of plug-ins that the game's `using` lines name but whose members it does not use
// (Wave.Common, Kingdom.Util, Doozy.Engine.UI, LitJson): each gets an empty declaration,
// marked by an internal type so that it exists in the assembly.
namespace Wave.Common { internal static class NamespaceMarker { } }
namespace Kingdom.Util { internal static class NamespaceMarker { } }
namespace Doozy.Engine.UI { internal static class NamespaceMarker { } }
namespace LitJson { internal static class NamespaceMarker { } }
