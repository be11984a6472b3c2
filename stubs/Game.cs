// Stand-in for the game's own classes that the plugin reads: player characters with their menu and
// camera references, props and castable targets. Players and props join the game's lists when created.
using System.Collections.Generic;
using UnityEngine;

public sealed class PlayerCharacter : MonoBehaviour
{
    public static List<PlayerCharacter> allPlayerCharacters = new();
    public PlayerCharacter() => allPlayerCharacters?.Add(this);
    public bool isLocalPlayer { get; set; }
    public PlayerMenu menu { get; set; }
    public PlayerCameraMinder cameraMinder { get; set; }
}

public sealed class PlayerMenu
{
    public bool localHasMenuOpen { get; private set; }
    public void SetMenuOpen(bool open) => localHasMenuOpen = open;
}

public sealed class PlayerCameraMinder
{
    public PlayerCameraReferences playerCameraReferences { get; set; }
}

public sealed class PlayerCameraReferences
{
    public Camera playerCamera { get; set; }
}

public sealed class Prop : MonoBehaviour
{
    public static List<Prop> allProps = new();
    public Prop() => allProps?.Add(this);
}

public sealed class CastableTarget : MonoBehaviour { }
