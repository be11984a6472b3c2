// Stand-in for the BepInEx 6 IL2CPP loader: the plugin attributes, BasePlugin with its config file
// and AddComponent, and a log source that writes to the console.
using System;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
            this.Version = Version;
        }

        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class BepInProcess : Attribute
    {
        public BepInProcess(string ProcessName) { }
    }
}

namespace BepInEx.Logging
{
    public sealed class ManualLogSource
    {
        public ManualLogSource(string sourceName) => SourceName = sourceName;
        public string SourceName { get; }
        public void LogInfo(object data) => Write("Info", data);
        public void LogDebug(object data) => Write("Debug", data);
        public void LogWarning(object data) => Write("Warning", data);
        private void Write(string level, object data) => Console.WriteLine($"[{level,-7}:{SourceName}] {data}");
    }
}

namespace BepInEx.Unity.IL2CPP
{
    public abstract class BasePlugin
    {
        /// <summary>
        /// Names the log after the plugin and opens BepInEx/config/GUID.cfg beside the program.
        /// </summary>
        protected BasePlugin()
        {
            var metadata = GetType().GetCustomAttribute<BepInPlugin>()!;
            Log = new ManualLogSource(metadata.Name);
            Config = new ConfigFile(Path.Combine(AppContext.BaseDirectory, "BepInEx", "config", metadata.GUID + ".cfg"));
        }

        public ManualLogSource Log { get; }
        public ConfigFile Config { get; }
        public abstract void Load();
        public virtual bool Unload() => false;

        /// <summary>
        /// Creates the component through its IL2CPP pointer constructor on a new GameObject.
        /// </summary>
        public T AddComponent<T>() where T : Component
            => new GameObject(typeof(T).Name).Attach((T)Activator.CreateInstance(typeof(T), IntPtr.Zero)!);
    }
}
