// Stand-in for Unity's small static services and attributes: Time, Debug (prints), Application
// (Quit ends the host's loop), LayerMask (a fixed layer table), Graphics (draws nothing) and the
// inspector attributes the scripts carry.
using System;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine("log: " + message); }
    }

    public static class Application
    {
        /// <summary>
        /// These are fixed values, where Unity reports the real editor and play state.
        /// </summary>
        public static bool isEditor { get { return false; } }
        public static bool isPlaying { get { return true; } }
        public static void Quit() { Engine.HasQuit = true; }
    }

    public static class LayerMask
    {
        static readonly string[] layers = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Overlay", "Reticle" };
        public static int NameToLayer(string layerName) { return Array.IndexOf(layers, layerName); }
    }

    public static class Graphics
    {
        /// <summary>
        /// The body is empty, so nothing is drawn; Unity draws the mesh at once.
        /// </summary>
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix) { }
        public static void DrawMeshNow(Mesh mesh, Vector3 position, Quaternion rotation) { }
    }

    public abstract class PropertyAttribute : Attribute { }

    public class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
