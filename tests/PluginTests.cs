/*
 * Drives the plugin end to end against a built example scene. Each test loads the plugin, spawns
 * players and props, and plays frames of key presses, clicks and typing through the host. It then
 * reads what the last frame painted, the saved config file and the captured console log. Settings
 * are changed directly through Plugin.Instance between frames. Tests run one at a time because the
 * scene, the painted GUI record, the cursor and the console writer are shared statics.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RenteVik.AllObjectMarkers.Tests
{
    /// <summary>
    /// Each feature through Plugin.Load and the frames that the example host plays. The stand-ins
    /// hold static state, so every test starts from a new scene, config file and log.
    /// </summary>
    public sealed class PluginTests
    {
        /// <summary>
        /// The file read back for saved settings; Load writes it under BepInEx/config beside the
        /// test binaries, named from the plugin Guid.
        /// </summary>
        private static readonly string ConfigPath =
            Path.Combine(AppContext.BaseDirectory, "BepInEx", "config", PluginInfo.Guid + ".cfg");
        /// <summary>
        /// Receives everything written to the console, so tests can find the load message and the
        /// warnings.
        /// </summary>
        private readonly StringWriter _log = new();
        /// <summary>
        /// Set by Start, which the constructor calls, so it is never null inside a test.
        /// </summary>
        private Plugin _plugin = null!;
        private MarkerOverlay _overlay = null!;

        public PluginTests()
        {
            // Clearing every live object and resetting the static lists, time and cursor keeps one
            // test's scene from leaking into the next. The cursor starts locked and hidden as in
            // play, so the panel tests can see it freed and restored.
            foreach (var value in Object.FindObjectsOfType<Object>()) Object.Destroy(value);
            Prop.allProps = new();
            PlayerCharacter.allPlayerCharacters = new();
            Time.unscaledTime = 0f;
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
            // Deleting the file makes Load write the defaults afresh, which the first test counts.
            if (File.Exists(ConfigPath)) File.Delete(ConfigPath);
            Console.SetOut(_log);
            Program.BuildScene();
            Start();
        }

        private static Plugin P => Plugin.Instance;
        private static string[] Labels => GUI.painted.Where(item => item.Kind == "label").Select(item => item.Text).ToArray();
        private static string Config => File.ReadAllText(ConfigPath);

        private void Start()
        {
            _plugin = new Plugin();
            _plugin.Load();
            // Single fails the test unless Load created exactly one overlay.
            _overlay = Object.FindObjectsOfType<MarkerOverlay>().Single();
        }

        private void Play(params string[] lines)
        {
            // Each line is one host frame: an empty line plays a frame without input, and other
            // lines carry a key name, a click position or typed text.
            foreach (var line in lines) Program.Play(_overlay, line);
        }

        /// <summary>
        /// Clicks the control of this kind that the last frame drew with this text, at the given share
        /// of its width.
        /// </summary>
        private void Click(string kind, string text, float across = 0.02f)
        {
            // EndsWith lets the text match the end of a longer caption; an empty text matches the
            // first control of that kind that was drawn.
            var rect = GUI.painted.First(item => item.Kind == kind && item.Text.EndsWith(text)).Rect;
            // The click lands at the vertical middle, with coordinates rounded to whole pixels by
            // the 0 format.
            Play($"click {rect.x + rect.width * across:0} {rect.y + rect.height / 2:0}");
        }

        /// <summary>
        /// Single fails if no item, or more than one, was painted with exactly this text.
        /// </summary>
        private static Color LabelColor(string text) => GUI.painted.Single(item => item.Text == text).Color;

        [Fact]
        public void Load_BindsTheSettingsWritesTheFileAndReadsChangedValuesInRange()
        {
            // Description lines start with # and are skipped, so this counts the 16 bound
            // settings.
            Assert.Equal(16, Config.Split('\n').Count(line => !line.StartsWith("#") && line.Contains(" = ")));
            Assert.All(new[] { "[General]", "[Scan]", "[Display]", "[Input]", "Range = 80", "MenuKey = F10" },
                text => Assert.Contains(text, Config));
            Assert.Contains("All Object Markers 1.0.0 loaded. F4: markers, F9: scenery, F10: settings", _log.ToString());

            _plugin.Unload();
            // The file is edited only after Unload, because Unload saves the config and would
            // otherwise write the old values back.
            File.WriteAllText(ConfigPath, Config.Replace("Range = 80", "Range = 900")
                .Replace("MaxMarkers = 0", "MaxMarkers = -3").Replace("ShowNames = True", "ShowNames = False"));
            Start();
            // Out-of-range values are held to the settings' bounds on bind, so 900 becomes 500 and
            // -3 becomes 0, while the valid False is taken as read.
            Assert.Equal((500f, 0, false), (P.Range.Value, P.MaxMarkers.Value, P.Names.Value));
        }

        [Fact]
        public void LocalPlayer_NothingIsMarkedUntilAnActivePlayerHasACamera()
        {
            Play("");
            Assert.Contains("周围物体标记 · 等待进入游戏 · 80 米", Labels);

            var player = Program.SpawnPlayer();
            var camera = Camera.main;
            // With the player's own camera reference cleared, no markers appear while the main
            // camera is inactive, and they appear once it is active again.
            player.cameraMinder = null;
            camera.gameObject.SetActive(false);
            Play("");
            Assert.Contains("周围物体标记 · 等待进入游戏 · 80 米", Labels);
            Assert.DoesNotContain("Chest", Labels);

            camera.gameObject.SetActive(true);
            Play("");
            Assert.Contains("Chest", Labels);

            // Destroying the player returns the overlay to waiting and drops its markers.
            Object.Destroy(player.gameObject);
            Play("");
            Assert.Contains("周围物体标记 · 等待进入游戏 · 80 米", Labels);
            Assert.DoesNotContain("Chest", Labels);
        }

        [Fact]
        public void SwitchingPlayers_DropsTheTargetsAndRescansAtOnce()
        {
            var first = Program.SpawnPlayer();
            // A 100-second discovery interval rules out a timed rescan, so the crate added next
            // can only be found by the rescan that the player switch triggers.
            P.DiscoverySeconds.Value = 100f;
            Play("");
            Program.Add<Prop>("Crate", 1, 0, 5);
            first.isLocalPlayer = false;
            Program.SpawnPlayer();
            Play("");
            Assert.Contains("Crate", Labels);
        }

        [Fact]
        public void Discovery_MarksPropsCastablesAndSceneryOncePerTransformWithCleanNames()
        {
            Program.SpawnPlayer();
            // F10 opens the settings panel, whose summary line gives the discovered and in-range
            // counts.
            Play("", "F10");
            // The lever is marked as its door; the watchtower is out of range.
            Assert.Contains("已发现 5 个对象，范围内 4 个", Labels);
            Assert.Single(Labels, "Door");
            Assert.Contains("Chest", Labels);

            // Without the game's prop list the props come from a scene search. The player's body,
            // the disabled bush and the nameplate on the UI layer are not scenery targets.
            Prop.allProps = null;
            // Clicking the scenery toggle in the open panel adds the scenery, giving 7 found and 6
            // in range.
            Click("toggle", "同时标记树木、石头等");
            Play("");
            Assert.Contains("已发现 7 个对象，范围内 6 个", Labels);
        }

        [Fact]
        public void RangePass_KeepsLiveTargetsThatMatchTheFilterWithinRangeNearestFirst()
        {
            Program.SpawnPlayer();
            P.Filter.Value = "door, CHEST, tower";
            // Within 45 m, only two targets match one of the three filter entries.
            P.Range.Value = 45f;
            Play("");
            Assert.Contains("范围内 2 · 显示 2 · 道具 + 交互物体", Labels);

            // A cap of one keeps only the nearest match, the chest.
            P.MaxMarkers.Value = 1;
            Play("");
            Assert.Contains("Chest", Labels);
            Assert.DoesNotContain("Door", Labels);

            // With the chest gone, the single slot goes to the door.
            Object.Destroy(Prop.allProps.First(prop => prop.name == "Chest(Clone)").gameObject);
            Play("");
            Assert.Contains("Door", Labels);
        }

        [Fact]
        public void Markers_DotsColouredByKindWithNameAndDistanceAndEdgeArrows()
        {
            Program.SpawnPlayer();
            P.IncludeScenery.Value = true;
            P.Distances.Value = true;
            Play("");
            // Chest and Shrine are drawn in different colours; Tree lies off to the right and Rock
            // lies below, as the > and v prefixes show.
            Assert.Equal(new Color(0.35f, 1f, 0.65f, 1f), LabelColor("Chest 12m"));
            Assert.Equal(new Color(1f, 0.8f, 0.25f, 1f), LabelColor("Shrine 51m"));
            Assert.Equal(new Color(0.4f, 0.8f, 1f, 0.9f), LabelColor("> Tree 73m"));
            Assert.Contains("v Rock 10m", Labels);
            // There are as many 6-pixel dot textures as there are targets in range.
            Assert.Equal(6, GUI.painted.Count(item => item.Kind == "texture" && item.Rect.width == 6f));

            P.EdgeMarkers.Value = false;
            Play("");
            // Without edge markers, the two off-screen targets are no longer drawn: 6 are in range
            // and 4 are shown.
            Assert.Contains("范围内 6 · 显示 4 · 含场景物体", Labels);
        }

        [Fact]
        public void Hud_ShowsStatusRangeCountsModeAndKeysUnlessHidden()
        {
            Program.SpawnPlayer();
            P.MaxMarkers.Value = 2;
            Play("");
            // The HUD lines are the last three labels of the frame: status with range, counts with
            // mode, and the key list. A cap of 2 shows 2 of the 4 in range.
            Assert.Equal(new[] { "周围物体标记 · 已开启 · 80 米", "范围内 4 · 显示 2 · 道具 + 交互物体", "F4 开关  F9 场景  F10 设置  F11 刷新" },
                Labels.TakeLast(3));

            P.ShowHud.Value = false;
            Play("");
            Assert.DoesNotContain(Labels, text => text.StartsWith("周围物体标记"));
        }

        [Fact]
        public void Hotkeys_ToggleMarkersAndSceneryRescanAndSaveTheToggles()
        {
            Program.SpawnPlayer();
            // With timed rescans held off, only F11 can find the crate added later.
            P.DiscoverySeconds.Value = 100f;
            Play("", "F4");
            Assert.DoesNotContain("Chest", Labels);
            // A hotkey toggle saves the config at once.
            Assert.Contains("MarkersEnabled = False", Config);

            Play("F4", "F9");
            Assert.Contains("> Tree", Labels);
            Assert.Contains("IncludeScenery = True", Config);

            Program.Add<Prop>("Crate", 1, 0, 5);
            Play("F11");
            Assert.Contains("Crate", Labels);
        }

        [Fact]
        public void SettingsPanel_FreesTheCursorEveryControlWorksAndClosingRestoresAndSaves()
        {
            var player = Program.SpawnPlayer();
            P.DiscoverySeconds.Value = 100f;
            // F4 pressed while the panel is open leaves markers on, as the last item of the
            // assertion shows.
            Play("", "F10", "F4");
            Assert.Equal((CursorLockMode.None, true, true, true),
                (Cursor.lockState, Cursor.visible, player.menu.localHasMenuOpen, P.MarkersEnabled.Value));

            Program.Add<Prop>("Crate", 1, 0, 5);
            Click("button", "立即重新扫描");
            Play("");
            Assert.Contains("已发现 6 个对象，范围内 5 个", Labels);

            Click("toggle", "开启物体标记");
            Click("toggle", "同时标记树木、石头等");
            // The slider is clicked at 40% of its width, and the final tuple reads this back as a
            // range of 203.
            Click("slider", "80", 0.4f);
            Click("toggle", "显示物体名称");
            Click("toggle", "显示距离");
            Click("toggle", "屏幕边缘提示背后与画面外的物体");
            Click("button", "最近 100 个");
            Assert.Equal(100, P.MaxMarkers.Value);
            Click("button", "最近 300 个");
            Assert.Equal(300, P.MaxMarkers.Value);
            // The last preset stores 0 as the cap, which means no cap.
            Click("button", "全部");
            // The empty text clicks the first text field drawn, which then receives the typed
            // filter.
            Click("field", "");
            Play("type chest");
            // Every toggle clicked above has flipped its setting from its default.
            Assert.Equal((false, true, 203f, "chest", false, true, false, 0),
                (P.MarkersEnabled.Value, P.IncludeScenery.Value, P.Range.Value, P.Filter.Value,
                 P.Names.Value, P.Distances.Value, P.EdgeMarkers.Value, P.MaxMarkers.Value));

            // Closing restores the locked, hidden cursor, closes the game menu that the panel
            // opened, and saves the filter.
            Click("button", "保存并关闭设置");
            Assert.Equal((CursorLockMode.Locked, false, false),
                (Cursor.lockState, Cursor.visible, player.menu.localHasMenuOpen));
            Assert.Contains("IncludeFilter = chest", Config);
        }

        [Fact]
        public void SettingsPanel_LeavesAGameMenuItDidNotOpenWithTheCursorFree()
        {
            var player = Program.SpawnPlayer();
            // The game's menu is already open when the panel opens, so closing the panel leaves
            // the menu and the free cursor as they were.
            player.menu.SetMenuOpen(true);
            Play("", "F10", "F10");
            Assert.Equal((CursorLockMode.None, true, true),
                (Cursor.lockState, Cursor.visible, player.menu.localHasMenuOpen));
        }

        [Fact]
        public void Unload_DestroysTheOverlayClosingAnOpenPanelAndSavesTheConfig()
        {
            // Unload saves a setting changed just before it and removes the overlay.
            P.FontSize.Value = 30;
            _plugin.Unload();
            Assert.Empty(Object.FindObjectsOfType<MarkerOverlay>());
            Assert.Contains("FontSize = 30", Config);

            Start();
            var player = Program.SpawnPlayer();
            Play("", "F10");
            // Unloading with the panel open relocks the cursor and closes the menu that the panel
            // opened.
            _plugin.Unload();
            Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, player.menu.localHasMenuOpen));
        }

        [Fact]
        public void Faults_BecomeOneWarningEveryTenSecondsAndAStatus()
        {
            Program.SpawnPlayer();
            // A zero interval makes every frame run discovery, so the fault recurs on each frame.
            P.DiscoverySeconds.Value = 0f;
            // A prop with no GameObject left behind it makes every discovery throw.
            new Prop();
            Play("", "", "F10");
            // Splitting on the warning prefix leaves one part per warning, and after three frames
            // exactly one of them comes from Update.
            Assert.Single(_log.ToString().Split("[Warning"), text => text.StartsWith(":All Object Markers] Update: "));
            Assert.Contains("扫描异常，详情见 BepInEx 日志，范围内 0 个", Labels);

            Play(Enumerable.Repeat("", 8).ToArray());
            // Eight more frames bring the total to two warnings, not one for each faulty frame.
            Assert.Equal(2, _log.ToString().Split("[Warning").Length - 1);
        }
    }
}
