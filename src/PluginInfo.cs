/*
 * Holds the plugin's identifier, display name and version as compile-time constants.
 */
namespace RenteVik.AllObjectMarkers
{
    internal static class PluginInfo
    {
        public const string Guid = "local.rentevik.allobjectmarkers";
        public const string Name = "All Object Markers";
        public const string Version = "1.0.0";
    }
}
