// Namespaces the game imports with nothing in them left in use.
namespace SolneNo { }
namespace SolneNo.Timer { }
namespace SolneNo.Utility { }
