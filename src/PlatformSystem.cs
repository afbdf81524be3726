/*
 * Gives the game one platform object, reached through interfaces for the camera rig and for system
 * settings. The first read of Instance creates a GameObject named Platform, keeps it across scene
 * loads and builds a HeadsetPlatform under its transform. IsReady reads Instance, so it can
 * trigger that creation, and calls its callback right away, within the same call.
 */
using System;
using UnityEngine;

namespace PlatformSystem
{
    public interface IPlatform
    {
        ICamera Camera { get; }
        ISystem System { get; }
    }

    public interface ICamera
    {
        Transform Root { get; }
        Transform Head { get; }
        Fader Fader { get; }
        bool IsRenderCamera(UnityEngine.Camera cam);
    }

    public interface ISystem
    {
        bool VRModeEnabled { get; set; }
        void Recenter();
    }

    /// <summary>
    /// Creates the headset's platform once and keeps it across scenes; IsReady hands it to callers.
    /// </summary>
    public class PlatformManager : MonoBehaviour
    {
        static PlatformManager _Instance;

        public IPlatform Platform { get; private set; }

        public static PlatformManager Instance
        {
            get
            {
                // Unity's overloaded null check also counts a destroyed manager as null, so a new
                // one would be built then.
                if (_Instance == null)
                {
                    _Instance = new GameObject("Platform").AddComponent<PlatformManager>();
                    DontDestroyOnLoad(_Instance.gameObject);
                    _Instance.Platform = new HeadsetPlatform(_Instance.transform);
                }
                return _Instance;
            }
        }

        public static void IsReady(Action<IPlatform> ready)
        {
            ready(Instance.Platform);
        }
    }
}
