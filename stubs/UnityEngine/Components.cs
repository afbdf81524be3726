// Stand-in for Unity's built-in components. Nothing is rendered, simulated or heard here: cameras
// and renderers hold their settings, colliders their shapes, a particle system its play state and
// rate, an animator the state it plays (sending a state's event method after its length, as an
// animation clip's event does), and a clip played at a point is printed by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public int cullingMask = -1;

        /// <summary>The enabled camera tagged MainCamera.</summary>
        public static Camera main
        {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera"); }
        }
    }

    public class Light : Behaviour
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public Material sharedMaterial;
    }

    public class MeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        public bool loop = true;
        /// <summary>
        /// Fixed at one second, so a non-looping system stops a second after Play; in Unity the
        /// duration is set per system.
        /// </summary>
        const float duration = 1f;
        [NonSerialized] float emissionRate = 10f;
        [NonSerialized] float time;
        public bool isPlaying { get; private set; }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public MinMaxCurve rate { get { return new MinMaxCurve(system.emissionRate); } set { system.emissionRate = value.constant; } }
        }

        public EmissionModule emission { get { return new EmissionModule { system = this }; } }

        public void Play() { isPlaying = true; time = 0f; }
        public void Stop() { isPlaying = false; }
        public void Clear() { time = 0f; }
        /// <summary>
        /// Only the play state counts; in Unity a stopped system stays alive until its remaining
        /// particles die.
        /// </summary>
        public bool IsAlive() { return isPlaying; }

        void Awake()
        {
            Play();
        }

        void Update()
        {
            if (!isPlaying) return;
            time += Time.deltaTime;
            if (!loop && time >= duration) Stop();
        }
    }

    public class Animator : Behaviour
    {
        public Dictionary<string, (float length, string method)> Events = new Dictionary<string, (float, string)>();
        [NonSerialized] float stateTime;
        [NonSerialized] bool eventSent;
        public string CurrentState { get; private set; }

        public void Play(string stateName)
        {
            CurrentState = stateName;
            stateTime = 0f;
            eventSent = false;
        }

        void Update()
        {
            if (CurrentState == null || eventSent) return;
            stateTime += Time.deltaTime;
            if (Events.TryGetValue(CurrentState, out var e) && stateTime >= e.length)
            {
                eventSent = true;
                gameObject.SendMessage(e.method);
            }
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
        {
            Console.WriteLine("sound: " + clip.name);
        }
    }
}
