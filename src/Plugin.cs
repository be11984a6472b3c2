/*
 * A BepInEx IL2CPP plugin that binds every setting the overlay reads, attaches the overlay
 * component and saves the config on unload. Instance is set first because MarkerOverlay reaches
 * all settings through it, and every entry is bound before the component is added, since its
 * Update and OnGUI read them. Auto-save is turned off, so values reach the file only through
 * explicit Save calls here and in the overlay.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Unity.IL2CPP;
using UnityEngine;

namespace RenteVik.AllObjectMarkers
{
    /// <summary>
    /// The plugin loads only in the two listed executables.
    /// </summary>
    [BepInPlugin(PluginInfo.Guid, PluginInfo.Name, PluginInfo.Version)]
    [BepInProcess("Mistland.exe")]
    [BepInProcess("RenteVik.exe")]
    public sealed class Plugin : BasePlugin
    {
        /// <summary>
        /// Set at the start of Load; MarkerOverlay reads every setting through this reference.
        /// </summary>
        internal static Plugin Instance = null!;
        internal ConfigEntry<bool> MarkersEnabled = null!;
        internal ConfigEntry<bool> IncludeScenery = null!;
        internal ConfigEntry<bool> EdgeMarkers = null!;
        internal ConfigEntry<bool> Names = null!;
        internal ConfigEntry<bool> Distances = null!;
        internal ConfigEntry<bool> ShowHud = null!;
        internal ConfigEntry<float> Range = null!;
        internal ConfigEntry<float> DiscoverySeconds = null!;
        internal ConfigEntry<float> RefreshSeconds = null!;
        internal ConfigEntry<int> MaxMarkers = null!;
        internal ConfigEntry<int> FontSize = null!;
        internal ConfigEntry<string> Filter = null!;
        internal ConfigEntry<KeyCode> ToggleKey = null!;
        internal ConfigEntry<KeyCode> ModeKey = null!;
        internal ConfigEntry<KeyCode> MenuKey = null!;
        internal ConfigEntry<KeyCode> RefreshKey = null!;

        private MarkerOverlay? _overlay;

        public override void Load()
        {
            Instance = this;
            // With auto-save off, frequent writes such as slider drags and panel toggles change
            // only memory until a Save call.
            Config.SaveOnConfigSet = false;

            MarkersEnabled = Config.Bind("General", "MarkersEnabled", true,
                "Master switch for object markers.");
            IncludeScenery = Config.Bind("General", "IncludeScenery", false,
                "Include trees, rocks, fences and other generic scene renderers.");
            EdgeMarkers = Config.Bind("General", "EdgeMarkers", true,
                "Pin objects behind the camera and outside the screen near the edge.");
            Names = Config.Bind("General", "ShowNames", true,
                "Display object names beside markers.");
            Distances = Config.Bind("General", "ShowDistances", false,
                "Display meters beside markers.");
            ShowHud = Config.Bind("General", "ShowHud", true,
                "Display scan status and key hints.");

            // Range is bounded from 5 to 500 meters, the same span as the panel slider.
            Range = Config.Bind("Scan", "Range", 80f,
                new ConfigDescription(
                    "Meters scanned around the player",
                    new AcceptableValueRange<float>(5f, 500f)));
            DiscoverySeconds = Config.Bind("Scan", "DiscoverySeconds", 2f,
                "Seconds between scene scans");
            // Discovery rebuilds the whole target list while the range pass only refilters it, so
            // its default interval is shorter.
            RefreshSeconds = Config.Bind("Scan", "RefreshSeconds", 0.5f,
                "Seconds between visible-object distance scans");
            // 0 disables the cap, as VisibleCount treats any maximum that is not positive as no
            // limit.
            MaxMarkers = Config.Bind("Scan", "MaxMarkers", 0,
                new ConfigDescription(
                    "Maximum rendered markers (0 = all)",
                    new AcceptableValueRange<int>(0, 5000)));
            Filter = Config.Bind("Scan", "IncludeFilter", "",
                "Optional comma-separated object-name filter. Empty includes everything.");

            FontSize = Config.Bind("Display", "FontSize", 17,
                new ConfigDescription(
                    "Marker label size",
                    new AcceptableValueRange<int>(10, 36)));

            ToggleKey = Config.Bind("Input", "MasterToggleKey", KeyCode.F4,
                "Turn markers on or off");
            ModeKey = Config.Bind("Input", "SceneryToggleKey", KeyCode.F9,
                "Toggle scenery markers");
            MenuKey = Config.Bind("Input", "MenuKey", KeyCode.F10,
                "Open or close the settings panel");
            RefreshKey = Config.Bind("Input", "RefreshKey", KeyCode.F11,
                "Immediately rescan loaded objects");
            // One save after binding writes newly bound entries with their defaults into the file.
            Config.Save();

            // The overlay is added as a Unity component, and the reference is kept so Unload can
            // destroy it.
            _overlay = AddComponent<MarkerOverlay>();

            Log.LogInfo($"{PluginInfo.Name} {PluginInfo.Version} loaded. " +
                        $"{ToggleKey.Value}: markers, {ModeKey.Value}: scenery, {MenuKey.Value}: settings");
        }

        public override bool Unload()
        {
            // Destroying the overlay runs its OnDestroy, which closes the settings panel. Auto-save
            // is off, so the save below keeps values changed at runtime, such as hotkey toggles.
            if (_overlay != null) UnityEngine.Object.Destroy(_overlay);
            Config.Save();
            return true;
        }
    }
}
