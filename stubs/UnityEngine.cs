// Stand-in for the Unity engine: objects with Unity's null rules and a scene of live objects,
// GameObjects, transforms, cameras with a perspective projection, renderers, input, time, screen
// and cursor, and the value types and enums that the plugin uses. It renders nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using Il2CppInterop.Runtime.InteropTypes;

namespace UnityEngine
{
    public class Object : Il2CppObjectBase
    {
        private static readonly List<Object> Live = new();
        private static int _lastInstanceId;
        private readonly int _instanceId = ++_lastInstanceId;
        private bool _destroyed;

        public Object() => Live.Add(this);

        public virtual string name { get; set; } = "";
        public int GetInstanceID() => _instanceId;

        public static T[] FindObjectsOfType<T>() where T : Object => Live.OfType<T>().ToArray();

        /// <summary>
        /// Runs a component's OnDestroy, then the object and, for a GameObject, its components equal
        /// null from here on.
        /// </summary>
        public static void Destroy(Object target)
        {
            if (target == null) return;
            target.GetType().GetMethod("OnDestroy", Type.EmptyTypes)?.Invoke(target, null);
            target._destroyed = true;
            Live.Remove(target);
            if (target is GameObject gameObject)
                foreach (var component in gameObject.Components.ToArray()) Destroy(component);
        }

        /// <summary>
        /// As in Unity, a destroyed object equals null.
        /// </summary>
        public static bool operator ==(Object a, Object b) => ReferenceEquals(a, b) || (Gone(a) && Gone(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object value && this == value;
        public override int GetHashCode() => _instanceId;
        private static bool Gone(Object value) => value is null || value._destroyed;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }
        public int layer { get; set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public void SetActive(bool value) => activeSelf = value;
        public T AddComponent<T>() where T : Component, new() => Attach(new T());

        internal T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            Components.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        /// <summary>
        /// Looks on this GameObject, then on each parent in turn.
        /// </summary>
        public T GetComponentInParent<T>() where T : Component
        {
            for (var current = transform; current != null; current = current.parent)
            {
                var found = current.gameObject.Components.OfType<T>().FirstOrDefault(component => component != null);
                if (found != null) return found;
            }
            return null;
        }
    }

    /// <summary>
    /// Holds a world position; moving a parent does not move its children.
    /// </summary>
    public sealed class Transform : Component
    {
        public Vector3 position { get; set; }
        public Transform parent { get; set; }
    }

    public class MonoBehaviour : Component
    {
        public MonoBehaviour() { }
        public MonoBehaviour(IntPtr pointer) { }
    }

    /// <summary>
    /// Looks along +z with y up and a 60° vertical field of view.
    /// </summary>
    public sealed class Camera : Component
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(camera => camera.gameObject.activeInHierarchy);

        /// <summary>
        /// Screen pixels from the bottom-left corner, with the depth in front of the camera as z.
        /// A point behind the camera comes out mirrored through the centre, as in Unity.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var offset = position - transform.position;
            var focal = Screen.height / 2f / MathF.Tan(MathF.PI / 6f);
            return new Vector3(Screen.width / 2f + focal * offset.x / offset.z,
                Screen.height / 2f + focal * offset.y / offset.z, offset.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public sealed class MeshRenderer : Renderer { }
    public sealed class SkinnedMeshRenderer : Renderer { }

    public sealed class Font : Object
    {
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) => new() { name = fontname };
    }

    public sealed class Texture2D : Object
    {
        public static Texture2D whiteTexture { get; } = new() { name = "white" };
    }

    public record struct Vector2(float x, float y);

    public record struct Vector3(float x, float y, float z)
    {
        public float sqrMagnitude => x * x + y * y + z * z;
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a - b).sqrMagnitude);
    }

    public record struct Rect(float x, float y, float width, float height)
    {
        public bool Contains(Vector2 point) => point.x >= x && point.x < x + width && point.y >= y && point.y < y + height;
        public override string ToString() => $"({x:0}, {y:0}, {width:0}, {height:0})";
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color white => new(1f, 1f, 1f, 1f);
        public override string ToString() => $"RGBA({r:0.00}, {g:0.00}, {b:0.00}, {a:0.00})";
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static float Round(float f) => MathF.Round(f);
        public static float Max(float a, float b) => a > b ? a : b;
    }

    /// <summary>
    /// The host fills pressed with the keys that went down in this frame.
    /// </summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> pressed = new();
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
    }

    public static class Time
    {
        public static float unscaledTime;
    }

    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
    }

    public static class Cursor
    {
        public static CursorLockMode lockState = CursorLockMode.Locked;
        public static bool visible;
    }

    public enum KeyCode { None, F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12 }
    public enum CursorLockMode { None, Locked }
    public enum TextAnchor { UpperLeft, MiddleCenter }
    public enum FontStyle { Normal, Bold }
}
