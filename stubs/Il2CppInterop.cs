// Stand-in for Il2CppInterop, which wraps the game's IL2CPP objects for managed plugins: the
// attribute that keeps a method out of IL2CPP and the object base that UnityEngine.Object derives from.
using System;

namespace Il2CppInterop.Runtime.Attributes
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public sealed class HideFromIl2CppAttribute : Attribute { }
}

namespace Il2CppInterop.Runtime.InteropTypes
{
    public class Il2CppObjectBase
    {
        /// <summary>
        /// True once IL2CPP's garbage collector has freed the native object. Here every object is
        /// managed, so none is freed under its wrapper.
        /// </summary>
        public bool WasCollected { get; protected set; }
    }
}
