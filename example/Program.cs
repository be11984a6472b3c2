// Plays the host's part for the plugin on the stand-ins in stubs/: builds a small scene, creates and
// loads the plugin as BepInEx does, plays one frame a line of standard input as Unity would, prints
// what each frame draws, and unloads the plugin at the end.
using System;
using System.Collections.Generic;
using RenteVik.AllObjectMarkers;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        BuildScene();
        var plugin = new Plugin();
        plugin.Load();
        var overlay = UnityEngine.Object.FindObjectsOfType<MarkerOverlay>()[0];
        var frame = 0;
        for (string? line; (line = Console.ReadLine()) != null;)
        {
            Console.WriteLine($"-- frame {++frame} at {Time.unscaledTime:0}s: {line}");
            Play(overlay, line);
            foreach (var (kind, rect, text, color) in GUI.painted)
                Console.WriteLine($"  {kind,-7} {rect} {text} {color}");
            // The local player joins once the game has loaded, after the first frame.
            if (frame == 1) SpawnPlayer();
        }

        plugin.Unload();
        Console.WriteLine($"Config file: {plugin.Config.ConfigFilePath}");
    }

    /// <summary>
    /// Props (one a clone), a castable under a prop and one alone, scenery around the player (one
    /// behind the camera, one disabled, one on the UI layer) and a prop beyond the default range.
    /// </summary>
    public static void BuildScene()
    {
        Add<Prop>("Chest(Clone)", 3, 0, 12);
        Add<Prop>("Barrel", -6, 0, 25);
        var door = Add<Prop>("Door", 0, 0, 40);
        Add<CastableTarget>("Lever", 0, 1, 40).transform.parent = door.transform;
        Add<CastableTarget>("Shrine", 12, 0, 50);
        Add<Prop>("Watchtower", 0, 0, 150);
        Add<MeshRenderer>("Tree", 70, 0, 20);
        Add<MeshRenderer>("Rock", 0, 0, -10);
        Add<MeshRenderer>("Bush", 5, 0, 10).enabled = false;
        Add<MeshRenderer>("Nameplate", 2, 2, 10).gameObject.layer = 5;
    }

    /// <summary>
    /// The local player at the origin, with its camera at eye height, its body and its game menu.
    /// </summary>
    public static PlayerCharacter SpawnPlayer()
    {
        var player = Add<PlayerCharacter>("Player", 0, 0, 0);
        var camera = Add<Camera>("PlayerCamera", 0, 1.7f, 0);
        camera.transform.parent = player.transform;
        Add<SkinnedMeshRenderer>("PlayerBody", 0, 1, 0).transform.parent = player.transform;
        player.isLocalPlayer = true;
        player.cameraMinder = new PlayerCameraMinder { playerCameraReferences = new PlayerCameraReferences { playerCamera = camera } };
        player.menu = new PlayerMenu();
        return player;
    }

    public static T Add<T>(string name, float x, float y, float z) where T : Component, new()
    {
        var gameObject = new GameObject(name);
        gameObject.transform.position = new Vector3(x, y, z);
        return gameObject.AddComponent<T>();
    }

    /// <summary>
    /// One frame for a line of input: a KeyCode name presses that key, "click X Y" clicks at that
    /// GUI point, "type TEXT" types into the focused field and anything else plays a plain frame.
    /// Each input event comes after a Layout event, and a Repaint ends the frame. A second passes.
    /// </summary>
    public static void Play(MarkerOverlay overlay, string line)
    {
        var words = line.Split(' ', 3);
        var events = new List<Event>();
        Input.pressed.Clear();
        if (Enum.TryParse<KeyCode>(line, out var key)) Input.pressed.Add(key);
        else if (words[0] == "click" && words.Length == 3)
        {
            var point = new Vector2(float.Parse(words[1]), float.Parse(words[2]));
            events.Add(new Event { type = EventType.MouseDown, mousePosition = point });
            events.Add(new Event { type = EventType.MouseUp, mousePosition = point });
        }
        else if (words[0] == "type")
            foreach (var character in line[5..]) events.Add(new Event { type = EventType.KeyDown, character = character });
        events.Add(new Event { type = EventType.Repaint });

        overlay.Update();
        overlay.LateUpdate();
        GUI.painted.Clear();
        foreach (var current in events)
        {
            Event.current = new Event { type = EventType.Layout };
            overlay.OnGUI();
            Event.current = current;
            overlay.OnGUI();
        }
        Time.unscaledTime += 1f;
    }
}
