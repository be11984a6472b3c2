using BepInEx;
using BepInEx.Configuration;
using BepInEx.Unity.IL2CPP;
using UnityEngine;

namespace RenteVik.AllObjectMarkers;

[BepInPlugin(Id, "All Object Markers", "1.0.0")]
[BepInProcess("RenteVik.exe")]
public sealed class Plugin : BasePlugin
{
    public const string Id = "local.rentevik.allobjectmarkers";
    internal static Plugin Instance;
    internal ConfigEntry<bool> MarkersEnabled, IncludeScenery, EdgeMarkers, Names, Distances, ShowHud;
    internal ConfigEntry<float> Range, DiscoverySeconds, RefreshSeconds;
    internal ConfigEntry<int> MaxMarkers, FontSize;
    internal ConfigEntry<string> Filter;
    internal ConfigEntry<KeyCode> ToggleKey, MenuKey, ModeKey, RefreshKey;
    private MarkerOverlay _overlay;

    public override void Load()
    {
        // Set first, so Instance is available before the overlay component is created.
        Instance = this;
        // Auto-save is off so the binds below don't each rewrite the config file. The file is
        // written once after binding, and again on unload.
        Config.SaveOnConfigSet = false;
        MarkersEnabled = Config.Bind("General", "Enabled", true, "Show markers. F6 toggles this.");
        Range = Config.Bind("General", "RangeMeters", 100f, new ConfigDescription("Radius around the local player.", new AcceptableValueRange<float>(5f, 500f)));
        // 0 means no count limit, so the accepted range must keep 0 valid.
        MaxMarkers = Config.Bind("General", "MaxMarkers", 0, new ConfigDescription("0 = ALL matches, no count limit. Set a positive number to show the nearest N.", new AcceptableValueRange<int>(0, 10000)));
        IncludeScenery = Config.Bind("General", "IncludeScenery", false, "Also mark loaded scene mesh renderers (trees, rocks, buildings, etc.). F7 toggles. Props and interaction targets are always included.");
        Filter = Config.Bind("General", "NameFilter", "", "Empty = all. Comma-separated name fragments match ANY term, case insensitive. Names come from game objects.");
        EdgeMarkers = Config.Bind("Display", "EdgeMarkers", true, "Show direction markers for objects outside the screen or behind you.");
        Names = Config.Bind("Display", "ShowNames", true, "Show game object names.");
        Distances = Config.Bind("Display", "ShowDistance", true, "Show distance in metres.");
        ShowHud = Config.Bind("Display", "ShowHUD", true, "Show status and key hints.");
        FontSize = Config.Bind("Display", "FontSize", 14, new ConfigDescription("Label text size.", new AcceptableValueRange<int>(10, 24)));
        DiscoverySeconds = Config.Bind("Performance", "DiscoverySeconds", 5f, new ConfigDescription("Interval for discovering newly loaded objects. F9 forces a rescan.", new AcceptableValueRange<float>(1f, 30f)));
        RefreshSeconds = Config.Bind("Performance", "RangeRefreshSeconds", 0.35f, new ConfigDescription("Interval for updating range and nearest ordering. Screen positions still follow objects every frame.", new AcceptableValueRange<float>(0.1f, 3f)));
        ToggleKey = Config.Bind("Keys", "Toggle", KeyCode.F6, "Toggle all markers.");
        ModeKey = Config.Bind("Keys", "ToggleScenery", KeyCode.F7, "Toggle scene objects.");
        MenuKey = Config.Bind("Keys", "Menu", KeyCode.F8, "Open settings and release the mouse. Closing restores the previous control state.");
        RefreshKey = Config.Bind("Keys", "Refresh", KeyCode.F9, "Discover objects immediately.");
        Config.Save();
        // Added only after every entry is bound, so the overlay never finds a null entry when it
        // starts.
        _overlay = AddComponent<MarkerOverlay>();
        Log.LogInfo("All Object Markers 1.0.0 loaded. F6 on/off, F7 scenery, F8 settings, F9 refresh. Count limit: 0 = unlimited.");
    }

    /// <summary>
    /// Auto-save is off, so this save keeps values changed at runtime, such as hotkey toggles;
    /// without it they are lost on unload.
    /// </summary>
    public override bool Unload() { if (_overlay != null) UnityEngine.Object.Destroy(_overlay); Config.Save(); return true; }
}
