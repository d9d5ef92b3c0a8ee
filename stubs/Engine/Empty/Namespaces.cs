// Stand-in for the A* Pathfinding Project and SQLite4Unity3d, which the game only imports (Waypoint.cs, TutorialTransaction.cs).
// A namespace exists for another assembly only if a type is declared in it, hence the markers.
namespace Pathfinding { internal static class NamespaceMarker { } }
namespace SQLite4Unity3d { internal static class NamespaceMarker { } }
