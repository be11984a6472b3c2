/*
 * A Unity component that marks loaded world objects near the local player with dots and labels,
 * and draws a HUD and a settings panel. Update works on timers: about once a second it looks up
 * the local player and camera, every DiscoverySeconds it rebuilds the full target list from props,
 * castable targets and, optionally, scenery renderers, and every RefreshSeconds it filters that
 * list by name and range into a nearest-first list. OnGUI draws only from that nearby list,
 * placing each target through MarkerMath.Project. Setting a timer to zero forces its step on the
 * next Update, which is how hotkeys and panel edits trigger rescans. All settings are the plugin's
 * config entries, saved explicitly on hotkey toggles and when the panel closes.
 */
using System;
using System.Collections.Generic;
using Il2CppInterop.Runtime.Attributes;
using UnityEngine;

namespace RenteVik.AllObjectMarkers
{
    public sealed class MarkerOverlay : MonoBehaviour
    {
        /// <summary>
        /// Every target found by the last discovery pass, deduplicated by transform instance ID
        /// through _seen.
        /// </summary>
        private readonly List<Target> _targets = new();
        /// <summary>
        /// Targets of _targets that are in range and pass the filter, nearest first; both lists
        /// hold the same Target objects, so a DistanceSquared write shows in both.
        /// </summary>
        private readonly List<Target> _nearby = new();
        private readonly HashSet<int> _seen = new();

        private PlayerCharacter? _player;
        private Camera? _camera;
        /// <summary>
        /// Unscaled-time deadlines for discovery, the range pass, the player lookup and the next
        /// allowed warning; zero means run on the next Update.
        /// </summary>
        private float _nextDiscovery;
        private float _nextRange;
        private float _nextPlayer;
        private float _nextWarning;
        private bool _menu;
        /// <summary>
        /// True only when OpenMenu itself opened the game's menu, so CloseMenu closes only a menu
        /// it opened.
        /// </summary>
        private bool _ownsMenuBlock;
        /// <summary>
        /// Cursor state captured when the panel opens and restored when it closes, unless the
        /// game's own menu is open by then.
        /// </summary>
        private bool _previousCursorVisible;
        private CursorLockMode _previousCursorLock;
        /// <summary>
        /// The player whose menu the panel opened, kept apart from _player so a later player change
        /// still closes that menu.
        /// </summary>
        private PlayerCharacter? _menuPlayer;
        private GUIStyle? _label;
        private GUIStyle? _panelText;
        private GUIStyle? _title;
        private GUIStyle? _button;
        private GUIStyle? _field;
        private GUIStyle? _toggle;
        private Font? _font;
        /// <summary>
        /// True until a live local player and camera exist; marker drawing is skipped and the HUD
        /// shows the waiting status meanwhile.
        /// </summary>
        private bool _waiting = true;
        /// <summary>
        /// Counts from the last marker repaint, shown in the HUD; both are reset to zero while
        /// markers are disabled.
        /// </summary>
        private int _drawn;
        private int _edges;
        private string _status = "等待进入游戏";
        private static Plugin P => Plugin.Instance;

        /// <summary>
        /// Il2CppInterop builds managed wrappers for injected components through this pointer
        /// constructor.
        /// </summary>
        public MarkerOverlay(IntPtr pointer) : base(pointer) { }

        public void Update()
        {
            try
            {
                // The player lookup runs at most once per second, ahead of the hotkeys, so
                // OpenMenu sees the current player.
                if (Time.unscaledTime >= _nextPlayer)
                {
                    _nextPlayer = Time.unscaledTime + 1f;
                    FindLocalPlayer();
                }

                // The menu key works while the panel is open; the three other hotkeys are ignored
                // until it closes.
                if (Input.GetKeyDown(P.MenuKey.Value))
                {
                    if (_menu) CloseMenu();
                    else OpenMenu();
                }

                if (!_menu && Input.GetKeyDown(P.ToggleKey.Value))
                {
                    P.MarkersEnabled.Value = !P.MarkersEnabled.Value;
                    // Zeroed timers make the next Update rediscover and refilter at once;
                    // auto-save is off, so the toggle is saved here.
                    _nextDiscovery = _nextRange = 0f;
                    P.Config.Save();
                }

                if (!_menu && Input.GetKeyDown(P.ModeKey.Value))
                    ToggleScenery();

                if (!_menu && Input.GetKeyDown(P.RefreshKey.Value))
                    _nextDiscovery = _nextRange = 0f;

                // Unity's overloaded null check makes a destroyed player or camera count as
                // missing too.
                if (_player == null || _camera == null || !_player.gameObject.activeInHierarchy)
                {
                    _waiting = true;
                    _nearby.Clear();
                    _status = "等待进入游戏";
                    return;
                }

                _waiting = false;
                if (!P.MarkersEnabled.Value)
                {
                    _drawn = _edges = 0;
                    return;
                }

                if (Time.unscaledTime >= _nextDiscovery)
                {
                    _nextDiscovery = Time.unscaledTime + P.DiscoverySeconds.Value;
                    Discover();
                    // A freshly rebuilt target list needs a range pass in this same Update, so the
                    // range deadline is cleared as well.
                    _nextRange = 0f;
                }

                if (Time.unscaledTime >= _nextRange)
                {
                    _nextRange = Time.unscaledTime + P.RefreshSeconds.Value;
                    UpdateNearby();
                }
            }
            catch (Exception exception)
            {
                // Warn rate-limits logging, so an error that repeats every frame logs at most once
                // per ten seconds.
                Warn("Update", exception);
            }
        }

        public void LateUpdate()
        {
            if (!_menu) return;

            // Reassert the settings panel cursor here without replacing the
            // player's normal game settings.
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        /// <summary>
        /// One discovered object: its transform, a kind that picks the marker color (0 prop, 1
        /// castable target without a prop parent, 2 scenery renderer), its cleaned name, and the
        /// squared distance from the last range pass.
        /// </summary>
        private sealed class Target
        {
            internal Transform Transform = null!;
            internal int Kind;
            internal float DistanceSquared;
            internal string Name = "";
        }

        [HideFromIl2Cpp]
        private void OpenMenu()
        {
            // The cursor state is saved before it is changed so CloseMenu can put it back.
            _previousCursorLock = Cursor.lockState;
            _previousCursorVisible = Cursor.visible;
            _menuPlayer = _player;
            // The game's menu is claimed only when it is not already open, so closing the panel
            // never closes a menu the player opened.
            _ownsMenuBlock = _menuPlayer != null &&
                             _menuPlayer.menu != null &&
                             !_menuPlayer.menu.localHasMenuOpen;
            if (_ownsMenuBlock)
                _menuPlayer!.menu.SetMenuOpen(true);
            _menu = true;
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        [HideFromIl2Cpp]
        private void CloseMenu()
        {
            // The guard makes repeated calls harmless; OnDestroy calls this whether or not the
            // panel is open.
            if (!_menu) return;

            _menu = false;
            if (_ownsMenuBlock && _menuPlayer != null && _menuPlayer.menu != null)
                _menuPlayer.menu.SetMenuOpen(false);
            _ownsMenuBlock = false;
            _menuPlayer = null;

            // If the game's own menu is open once the panel closes, the cursor stays free and
            // visible; otherwise the saved state returns.
            var gameOwnsCursor = _player != null &&
                                 _player.menu != null &&
                                 _player.menu.localHasMenuOpen;
            Cursor.lockState = gameOwnsCursor ? CursorLockMode.None : _previousCursorLock;
            Cursor.visible = gameOwnsCursor || _previousCursorVisible;
            // The panel writes config values directly and auto-save is off, so closing the panel
            // is what persists them.
            P.Config.Save();
        }

        [HideFromIl2Cpp]
        private void FindLocalPlayer()
        {
            PlayerCharacter? local = null;
            var players = PlayerCharacter.allPlayerCharacters;
            if (players != null)
            {
                // The first player flagged as local is taken.
                for (var i = 0; i < players.Count; i++)
                {
                    var player = players[i];
                    if (player != null && player.isLocalPlayer)
                    {
                        local = player;
                        break;
                    }
                }
            }

            // With no local player, a panel tied to a player is closed and cached targets are
            // dropped, which leaves Update in the waiting state.
            if (local == null)
            {
                if (_menu && _menuPlayer != null) CloseMenu();
                if (_player != null)
                {
                    _targets.Clear();
                    _nearby.Clear();
                }

                _player = null;
                _camera = null;
                return;
            }

            // A different player instance makes the cached targets stale, so they are cleared and
            // both passes are forced.
            if (_player == null || local.GetInstanceID() != _player.GetInstanceID())
            {
                if (_menu && _menuPlayer != null) CloseMenu();
                _targets.Clear();
                _nearby.Clear();
                _nextDiscovery = _nextRange = 0f;
            }

            _player = local;
            // The player's own camera is preferred; Camera.main is the fallback when the
            // references or that camera are missing.
            var references = local.cameraMinder?.playerCameraReferences;
            _camera = references != null ? references.playerCamera : Camera.main;
            if (_camera == null) _camera = Camera.main;
        }

        [HideFromIl2Cpp]
        private void ToggleScenery()
        {
            P.IncludeScenery.Value = !P.IncludeScenery.Value;
            _nextDiscovery = _nextRange = 0f;
            P.Config.Save();
        }

        [HideFromIl2Cpp]
        private void Discover()
        {
            // Each pass starts from empty; clearing _seen with it lets every transform be accepted
            // once per pass.
            _targets.Clear();
            _seen.Clear();

            // The game's static prop list is used when present, otherwise a scene-wide search for
            // Prop components.
            var props = Prop.allProps;
            if (props != null)
            {
                var count = props.Count;
                for (var i = 0; i < count; i++)
                {
                    var prop = props[i];
                    if (prop != null)
                        AddTarget(prop.transform, prop.name, 0);
                }
            }
            else
            {
                var fallback = UnityEngine.Object.FindObjectsOfType<Prop>();
                for (var i = 0; i < fallback.Length; i++)
                {
                    var prop = fallback[i];
                    if (prop != null)
                        AddTarget(prop.transform, prop.name, 0);
                }
            }

            var castables = UnityEngine.Object.FindObjectsOfType<CastableTarget>();
            for (var i = 0; i < castables.Length; i++)
            {
                var castable = castables[i];
                if (castable == null) continue;

                // A castable target inside a prop is marked as that prop with kind 0, and is
                // deduplicated against the prop pass; only standalone ones get kind 1.
                var prop = castable.GetComponentInParent<Prop>();
                if (prop != null) AddTarget(prop.transform, prop.name, 0);
                else AddTarget(castable.transform, castable.name, 1);
            }

            // Props and castable targets reached through their renderers keep their own kinds,
            // because AddSceneryRenderer credits their owners.
            if (P.IncludeScenery.Value)
            {
                var meshes = UnityEngine.Object.FindObjectsOfType<MeshRenderer>();
                for (var i = 0; i < meshes.Length; i++)
                    AddSceneryRenderer(meshes[i]);

                var skinned = UnityEngine.Object.FindObjectsOfType<SkinnedMeshRenderer>();
                for (var i = 0; i < skinned.Length; i++)
                    AddSceneryRenderer(skinned[i]);
            }

            _status = $"已发现 {_targets.Count} 个对象";
            P.Log.LogDebug(_status);
        }

        [HideFromIl2Cpp]
        private void AddSceneryRenderer(Renderer renderer)
        {
            // Disabled renderers and anything under a player character are never marked.
            if (renderer == null || !renderer.enabled) return;
            if (renderer.GetComponentInParent<PlayerCharacter>() != null) return;

            // A renderer that belongs to a prop or castable target is credited to that owner, so
            // several renderers of one object collapse into one marker.
            var prop = renderer.GetComponentInParent<Prop>();
            if (prop != null)
            {
                AddTarget(prop.transform, prop.name, 0);
                return;
            }

            var castable = renderer.GetComponentInParent<CastableTarget>();
            if (castable != null)
            {
                AddTarget(castable.transform, castable.name, 1);
                return;
            }

            // Skip renderers on the UI layer.
            if (renderer.gameObject.layer == 5) return;

            AddTarget(renderer.transform, renderer.name, 2);
        }

        [HideFromIl2Cpp]
        private void AddTarget(Transform? transform, string name, int kind)
        {
            // Alive rejects destroyed, collected or inactive transforms; the ID set then drops
            // repeats, so the first kind assigned wins, in the order props, castable targets,
            // scenery.
            if (!Alive(transform)) return;
            var identifier = transform!.GetInstanceID();
            if (!_seen.Add(identifier)) return;

            _targets.Add(new Target
            {
                Transform = transform,
                Name = MarkerMath.CleanName(name),
                Kind = kind
            });
        }

        [HideFromIl2Cpp]
        private void UpdateNearby()
        {
            _nearby.Clear();
            if (_player == null) return;
            var origin = _player.transform.position;
            // Squared distances avoid a square root per target; with Range 80 the limit is 6400.
            var rangeSquared = P.Range.Value * P.Range.Value;

            foreach (var target in _targets)
            {
                if (!Alive(target.Transform)) continue;
                // The filter is read on every pass, so a panel edit only needs _nextRange cleared.
                if (!MarkerMath.Matches(target.Name, P.Filter.Value)) continue;
                var distanceSquared = (target.Transform.position - origin).sqrMagnitude;
                if (distanceSquared > rangeSquared) continue;

                target.DistanceSquared = distanceSquared;
                _nearby.Add(target);
            }

            // Sorting nearest first makes a MaxMarkers cap keep the closest objects.
            _nearby.Sort((a, b) => a.DistanceSquared.CompareTo(b.DistanceSquared));
        }

        public void OnGUI()
        {
            // Color and depth are restored in finally, so GUI state is put back even when drawing
            // throws.
            var previousColor = GUI.color;
            var previousDepth = GUI.depth;
            try
            {
                EnsureStyles();
                // A lower depth draws in front, so this GUI sits above GUI drawn at higher depths.
                GUI.depth = -1000;

                // Markers draw only on Repaint, the event where drawing shows, so the projection
                // loop runs once per frame instead of for every GUI event.
                if (!_waiting && P.MarkersEnabled.Value && _camera != null &&
                    Event.current.type == EventType.Repaint)
                    DrawMarkers();

                if (P.ShowHud.Value) DrawHud();
                if (_menu) DrawMenu();
            }
            catch (Exception exception)
            {
                Warn("OnGUI", exception);
            }
            finally
            {
                GUI.color = previousColor;
                GUI.depth = previousDepth;
            }
        }

        [HideFromIl2Cpp]
        private void EnsureStyles()
        {
            // Styles are built on first use and rebuilt only when FontSize changes.
            if (_label != null && _label.fontSize == P.FontSize.Value) return;

            if (_font == null)
            {
                // A failed font creation is ignored; the styles then keep the skin's font, and
                // creation is tried again on the next rebuild.
                try { _font = Font.CreateDynamicFontFromOSFont("Microsoft YaHei", 16); }
                catch { }
            }

            _label = new GUIStyle(GUI.skin.label)
            {
                fontSize = P.FontSize.Value,
                alignment = TextAnchor.MiddleCenter,
                richText = false,
                wordWrap = false
            };
            _panelText = new GUIStyle(GUI.skin.label) { fontSize = 15, richText = false };
            _title = new GUIStyle(_panelText) { fontSize = 19, fontStyle = FontStyle.Bold };
            _button = new GUIStyle(GUI.skin.button) { fontSize = 15, richText = false };
            _field = new GUIStyle(GUI.skin.textField) { fontSize = 15, richText = false };
            _toggle = new GUIStyle(GUI.skin.toggle) { fontSize = 15, richText = false };

            foreach (var style in new[] { _label, _panelText, _title, _button, _field, _toggle })
            {
                if (_font != null) style.font = _font;
                style.normal.textColor = Color.white;
            }
        }

        [HideFromIl2Cpp]
        private void DrawMarkers()
        {
            if (_camera == null || _player == null) return;
            _drawn = _edges = 0;
            var origin = _player.transform.position;
            // A MaxMarkers of 0 means no cap; with 250 nearby targets and a cap of 100, the first
            // 100 of the sorted list are drawn.
            var visible = MarkerMath.VisibleCount(_nearby.Count, P.MaxMarkers.Value);

            // Drawing runs farthest first so nearer markers and labels paint over farther ones.
            for (var i = visible - 1; i >= 0; i--)
            {
                // The scan list is a snapshot; an object can be destroyed
                // between scans.
                var target = _nearby[i];
                if (!Alive(target.Transform)) continue;
                var world = target.Transform.position;
                var distance = Vector3.Distance(origin, world);
                // The distance is checked again against the current position, since the player may
                // have moved since the last range pass.
                if (distance > P.Range.Value) continue;

                var point = _camera.WorldToScreenPoint(world);
                // A 38 px margin keeps pinned markers and their labels clear of the screen edge.
                var projected = MarkerMath.Project(point.x, point.y, point.z, Screen.width, Screen.height, 38f);
                if (projected.OffScreen && !P.EdgeMarkers.Value) continue;

                Color color;
                switch (target.Kind)
                {
                    case 0:
                        // Game prop — bright green
                        color = new Color(0.35f, 1f, 0.65f, 1f);
                        break;
                    case 1:
                        // Castable target without a Prop parent — amber
                        color = new Color(1f, 0.8f, 0.25f, 1f);
                        break;
                    default:
                        // Scenery mesh — light blue
                        color = new Color(0.4f, 0.8f, 1f, 0.9f);
                        break;
                }
                Fill(new Rect(projected.X - 3f, projected.Y - 3f, 6f, 6f), color);

                var text = P.Names.Value ? target.Name : "";
                // A name longer than 52 characters becomes its first 49 plus "...", 52 in total.
                if (text.Length > 52) text = text.Substring(0, 49) + "...";
                if (P.Distances.Value) text += $" {distance:0}m";
                if (projected.OffScreen)
                {
                    // The arrow follows where the pin landed: within 40 px of the top or bottom
                    // gives up or down, otherwise the side of the screen center.
                    var direction = projected.Y <= 40f ? "^ " :
                                    projected.Y >= Screen.height - 40 ? "v " :
                                    projected.X < Screen.width / 2 ? "< " : "> ";
                    text = direction + text;
                    _edges++;
                }
                // With names and distances off and the target on screen the text is empty, and
                // only the dot is drawn.
                if (text.Length > 0)
                {
                    // Label width is text width plus 10 px, at least 70 and at most the screen
                    // width minus 8; the label is then centered on the marker and kept 4 px inside
                    // the screen.
                    var labelWidth = Math.Min(Screen.width - 8, Math.Max(70f,
                        _label!.CalcSize(new GUIContent(text)).x + 10f));
                    var x = Mathf.Clamp(projected.X - labelWidth / 2f,
                        4f, Screen.width - labelWidth - 4f);
                    // The label sits 5 px below the dot and is clamped so its FontSize + 8 height
                    // stays on screen.
                    var y = Mathf.Clamp(projected.Y + 5f,
                        4f, Screen.height - P.FontSize.Value - 12);
                    var labelRect = new Rect(x, y, labelWidth, P.FontSize.Value + 8);
                    Fill(labelRect, new Color(0.02f, 0.03f, 0.045f, 0.75f));
                    GUI.color = color;
                    GUI.Label(labelRect, text, _label);
                }
                // _drawn counts dots, including those drawn without a label.
                _drawn++;
            }
        }

        [HideFromIl2Cpp]
        private void DrawHud()
        {
            // The HUD hugs the top right but never starts left of 8 px on narrow screens.
            var x = Math.Max(8, Screen.width - 420);
            var y = 12f;
            Fill(new Rect(x, y, 408, 94), new Color(0.025f, 0.04f, 0.055f, 0.9f));
            GUI.color = Color.white;
            var status = _waiting ? "等待进入游戏" : P.MarkersEnabled.Value ? "已开启" : "已关闭";
            GUI.Label(new Rect(x + 12, y + 7, 390, 25),
                $"周围物体标记 · {status} · {P.Range.Value:0} 米", _panelText);
            GUI.Label(new Rect(x + 12, y + 33, 390, 25),
                $"范围内 {_nearby.Count} · 显示 {_drawn} · {(P.IncludeScenery.Value ? "含场景物体" : "道具 + 交互物体")}", _panelText);
            GUI.Label(new Rect(x + 12, y + 59, 390, 25),
                $"{P.ToggleKey.Value} 开关  {P.ModeKey.Value} 场景  {P.MenuKey.Value} 设置  {P.RefreshKey.Value} 刷新", _panelText);
        }

        [HideFromIl2Cpp]
        private void DrawMenu()
        {
            // The 510x560 panel is centered, clamped to 8 px from the top left when the screen is
            // smaller.
            var x = Mathf.Max(8f, (Screen.width - 510) / 2f);
            var y = Mathf.Max(8f, (Screen.height - 560) / 2f);
            Fill(new Rect(x, y, 510, 560), new Color(0.035f, 0.055f, 0.08f, 0.98f));
            GUI.color = Color.white;

            GUI.Label(new Rect(x + 20, y + 14, 460, 32), "周围物体标记 / All Object Markers", _title);
            GUI.Label(new Rect(x + 20, y + 48, 470, 24),
                "绿色：道具  黄色：交互物体  蓝色：场景物体", _panelText);

            // Toggles write straight to config entries; CloseMenu saves them.
            P.MarkersEnabled.Value = GUI.Toggle(new Rect(x + 20, y + 82, 220, 26),
                P.MarkersEnabled.Value, "开启物体标记", _toggle);
            var newMode = GUI.Toggle(new Rect(x + 250, y + 82, 240, 26),
                P.IncludeScenery.Value, "同时标记树木、石头等", _toggle);
            // The scenery change goes through ToggleScenery so it rescans and saves at once.
            if (newMode != P.IncludeScenery.Value) ToggleScenery();

            GUI.Label(new Rect(x + 20, y + 119, 450, 24),
                $"标记范围：{P.Range.Value:0} 米", _panelText);
            // The slider value is rounded to whole meters; the range timer is reset only when that
            // rounded value changes.
            var newRange = Mathf.Round(GUI.HorizontalSlider(new Rect(x + 20, y + 150, 465, 22),
                P.Range.Value, 5f, 500f));
            if (newRange != P.Range.Value)
            {
                P.Range.Value = newRange;
                _nextRange = 0f;
            }

            GUI.Label(new Rect(x + 20, y + 180, 460, 24),
                "名称筛选（留空=全部，逗号分隔多个关键词）", _panelText);
            // The field accepts at most 160 characters.
            var filter = GUI.TextField(new Rect(x + 20, y + 210, 465, 29), P.Filter.Value, 160, _field);
            if (filter != P.Filter.Value)
            {
                P.Filter.Value = filter;
                _nextRange = 0f;
            }

            P.Names.Value = GUI.Toggle(new Rect(x + 20, y + 255, 210, 26),
                P.Names.Value, "显示物体名称", _toggle);
            P.Distances.Value = GUI.Toggle(new Rect(x + 250, y + 255, 220, 26),
                P.Distances.Value, "显示距离", _toggle);
            P.EdgeMarkers.Value = GUI.Toggle(new Rect(x + 20, y + 290, 450, 26),
                P.EdgeMarkers.Value, "屏幕边缘提示背后与画面外的物体", _toggle);

            GUI.Label(new Rect(x + 20, y + 327, 460, 24),
                "数量：" + (P.MaxMarkers.Value == 0 ? "全部（不限数量）" : $"最近 {P.MaxMarkers.Value} 个"), _panelText);
            // Zero means no cap, the value VisibleCount treats as unlimited.
            if (GUI.Button(new Rect(x + 20, y + 360, 145, 30), "全部", _button))
                P.MaxMarkers.Value = 0;
            if (GUI.Button(new Rect(x + 180, y + 360, 145, 30), "最近 100 个", _button))
                P.MaxMarkers.Value = 100;
            if (GUI.Button(new Rect(x + 340, y + 360, 145, 30), "最近 300 个", _button))
                P.MaxMarkers.Value = 300;

            GUI.Label(new Rect(x + 20, y + 405, 470, 24),
                _status + $"，范围内 {_nearby.Count} 个", _panelText);
            GUI.Label(new Rect(x + 20, y + 436, 470, 24),
                "只标记当前已加载对象；物体较多时可缩小范围。", _panelText);
            GUI.Label(new Rect(x + 20, y + 465, 470, 24),
                "物体名称使用游戏内部名称；重扫会自动发现新物体。", _panelText);
            if (GUI.Button(new Rect(x + 20, y + 508, 220, 32), "立即重新扫描", _button))
                _nextDiscovery = _nextRange = 0f;
            if (GUI.Button(new Rect(x + 265, y + 508, 220, 32), "保存并关闭设置", _button))
                CloseMenu();
        }

        /// <summary>
        /// "is not null" tests the managed wrapper, WasCollected catches a wrapper whose native
        /// object is gone, "!= null" applies Unity's destroyed check, and inactive objects are
        /// excluded last.
        /// </summary>
        [HideFromIl2Cpp]
        private static bool Alive(Transform? transform)
            => transform is not null && !transform.WasCollected &&
               transform != null && transform.gameObject.activeInHierarchy;

        [HideFromIl2Cpp]
        private static void Fill(Rect rect, Color color)
        {
            GUI.color = color;
            // The built-in white texture tinted by GUI.color gives a solid rectangle.
            GUI.DrawTexture(rect, Texture2D.whiteTexture);
        }

        [HideFromIl2Cpp]
        private void Warn(string location, Exception exception)
        {
            // At most one warning per ten seconds is logged, and each logged warning also sets the
            // status line shown in the panel.
            if (Time.unscaledTime < _nextWarning) return;
            _nextWarning = Time.unscaledTime + 10f;
            _status = "扫描异常，详情见 BepInEx 日志";
            P.Log.LogWarning($"{location}: {exception}");
        }

        public void OnDestroy()
        {
            // The panel is closed first so the game's menu and the cursor are restored, then the
            // lists are emptied and the font created by this component is destroyed.
            CloseMenu();
            _targets.Clear();
            _nearby.Clear();
            _seen.Clear();
            if (_font != null) Destroy(_font);
        }
    }
}
