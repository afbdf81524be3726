// Stand-in for the VR headset's platform layer, a device that can't be had here. It builds the
// camera rig (head with the main camera, the screen Fader, a PhysicsRaycaster and gaze clicking;
// an overlay camera beside it), only stores the VR mode, and Recenter turns the head to the front.
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace PlatformSystem
{
    public class HeadsetPlatform : IPlatform, ICamera, ISystem
    {
        readonly UnityEngine.Camera[] renderCameras;

        public HeadsetPlatform(Transform parent)
        {
            var root = new GameObject("Camera Rig");
            root.transform.SetParent(parent, false);
            var head = new GameObject("Head") { tag = "MainCamera" };
            head.transform.SetParent(root.transform, false);
            var main = head.AddComponent<UnityEngine.Camera>();
            main.cullingMask = ~(1 << LayerMask.NameToLayer("Overlay"));
            Fader = head.AddComponent<Fader>();
            head.AddComponent<PhysicsRaycaster>();
            head.AddComponent<GazeSystem.GazeClick>();
            var overlay = new GameObject("Overlay Camera").AddComponent<UnityEngine.Camera>();
            overlay.transform.SetParent(root.transform, false);
            overlay.cullingMask = 1 << LayerMask.NameToLayer("Overlay");
            renderCameras = new[] { main, overlay };
            Root = root.transform;
            Head = head.transform;
        }

        public ICamera Camera { get { return this; } }
        public ISystem System { get { return this; } }
        public Transform Root { get; private set; }
        public Transform Head { get; private set; }
        public Fader Fader { get; private set; }
        public bool VRModeEnabled { get; set; }

        public bool IsRenderCamera(UnityEngine.Camera cam) { return Array.IndexOf(renderCameras, cam) >= 0; }

        public void Recenter() { Head.localRotation = Quaternion.identity; }
    }
}
