// Imported by LuckyDrawItem; nothing in it is used.
namespace Dorretra.ResourceManager { }
