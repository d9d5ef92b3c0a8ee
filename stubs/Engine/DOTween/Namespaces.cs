// Stand-in for DOTween's plug-in namespaces, which the game only imports (TutorialExample.cs).
// A namespace exists for another assembly only if a type is declared in it, hence the markers.
namespace DG.Tweening.Plugins { internal static class NamespaceMarker { } }
namespace DG.Tweening.Plugins.Options { internal static class NamespaceMarker { } }
namespace DG.Tweening.Plugins.Core.PathCore { internal static class NamespaceMarker { } }
