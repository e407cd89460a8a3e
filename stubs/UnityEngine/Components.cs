// A plain stand-in for the Unity engine, written for this project: rendering, light, animation,
// particles and audio keep the values they are given and draw or sound nothing. Audio sources keep
// their play time, and renderers their own copy of a material.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Vector2 mainTextureOffset;
        public Vector2 mainTextureScale = new Vector2(1, 1);

        public Material(string contents)
        {
            name = "Material";
        }

        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTextureOffset = source.mainTextureOffset;
            mainTextureScale = source.mainTextureScale;
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices;
        public Vector3[] normals;
        public Vector2[] uv;
        public Color[] colors;
        public int[] triangles;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        [NonSerialized] bool ownMaterial;

        /// <summary>The renderer's own copy of its shared material, made the first time it is asked for.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial && sharedMaterial != null)
                {
                    sharedMaterial = new Material(sharedMaterial) { name = sharedMaterial.name + " (Instance)" };
                    ownMaterial = true;
                }
                return sharedMaterial;
            }
            set
            {
                sharedMaterial = value;
                ownMaterial = true;
            }
        }

        /// <summary>
        /// Bounds here are a zero-size box at the object's position, whereas Unity's renderer
        /// bounds enclose the drawn mesh in world space.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class Light : Behaviour
    {
        public float intensity = 1;
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        readonly Dictionary<string, int> integers = new Dictionary<string, int>();

        /// <summary>
        /// SetInteger only stores the value in this stub; Unity feeds it to the controller's state
        /// machine, so no animation state changes here.
        /// </summary>
        public void SetInteger(string name, int value) => integers[name] = value;
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool playing;

        public bool isPlaying => playing;

        public void Play() => playing = true;

        public void Stop() => playing = false;
    }

    public class AudioClip : Object
    {
        public float length;

        /// <summary>A silent clip of the given length.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public static class AudioListener
    {
        public static float volume = 1;
        public static bool pause;
    }

    /// <summary>Plays nothing aloud; its time runs while it plays and the listener is not paused.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool playOnAwake = true;
        public bool loop;
        public float volume = 1;
        public float minDistance = 1;
        public float maxDistance = 500;
        [NonSerialized] public float time;
        [NonSerialized] bool playing;
        [NonSerialized] bool paused;

        public bool isPlaying => playing;

        public void Play()
        {
            if (!paused) time = 0;
            paused = false;
            playing = true;
        }

        public void Pause()
        {
            paused = playing;
            playing = false;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            time = 0;
        }

        internal static void Tick(float dt)
        {
            if (AudioListener.pause) return;
            foreach (GameObject go in Engine.Objects)
            {
                foreach (Component component in go.components)
                {
                    if (!(component is AudioSource source) || !source.playing) continue;
                    source.time += dt;
                    if (source.clip == null || source.clip.length <= 0 || source.time < source.clip.length) continue;
                    if (source.loop) source.time %= source.clip.length;
                    else source.Stop();
                }
            }
        }
    }

    public static class GUI
    {
        public static int depth;
        public static Color color = Color.white;

        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which draws on screen during OnGUI.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image) { }
        public static void Label(Rect position, string text) { }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;

        public static void DrawRay(Vector3 from, Vector3 direction) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
