// Stand-in for the Unity engine, not Unity itself: renderers, materials, colliders, the animator,
// particle systems and audio sources, as far as src/ calls them. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        /// <summary>
        /// Width and height are ignored here, while Unity makes a texture of that size.
        /// </summary>
        public Texture2D(int width, int height) { }
    }

    public static class Shader
    {
        private static Dictionary<string, int> ids = new Dictionary<string, int>();
        public static int PropertyToID(string name) => ids.TryGetValue(name, out int id) ? id : ids[name] = ids.Count;
    }

    /// <summary>Holds the properties that its shader declares, by id.</summary>
    public class Material : Object
    {
        private Dictionary<int, object> properties = new Dictionary<int, object>();
        public Material(params string[] shaderProperties) { foreach (string p in shaderProperties) properties[Shader.PropertyToID(p)] = null; }
        public Material(Material source) { properties = new Dictionary<int, object>(source.properties); }
        public bool HasProperty(string name) => properties.ContainsKey(Shader.PropertyToID(name));
        public void SetTexture(string name, Texture value) => properties[Shader.PropertyToID(name)] = value;
        public Texture GetTexture(string name) => (Texture)properties[Shader.PropertyToID(name)];
        public void SetFloat(int nameID, float value) => properties[nameID] = value;
        public float GetFloat(int nameID) => (float)properties[nameID];
        public void SetVector(int nameID, Vector4 value) => properties[nameID] = value;
        public Vector4 GetVector(int nameID) => (Vector4)properties[nameID];
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial = new Material();
        /// <summary>The stand-in's plain way to give a renderer its unscaled size.</summary>
        public Vector3 size = Vector3.one;
        [NonSerialized] private Material instance;
        /// <summary>As in Unity, the first read gives this renderer its own copy of the shared material.</summary>
        public Material material => instance ??= new Material(sharedMaterial);
        public Bounds bounds => new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale));
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class Collider2D : Behaviour
    {
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        public override Bounds bounds => new Bounds(transform.position, Vector3.Scale(size, transform.lossyScale));
    }

    /// <summary>
    /// Triggers stay set until reset, so GetBool reads them back. An animation event is mapped to the
    /// trigger that starts its clip and is sent to this object in the next Update.
    /// </summary>
    public class Animator : Behaviour
    {
        public Dictionary<string, string> animationEvents = new Dictionary<string, string>();
        [NonSerialized] private List<string> triggers = new List<string>();
        [NonSerialized] private List<string> pendingEvents = new List<string>();

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            if (animationEvents.TryGetValue(name, out string function)) pendingEvents.Add(function);
        }

        public void ResetTrigger(string name) => triggers.RemoveAll(t => t == name);
        public bool GetBool(string name) => triggers.Contains(name);

        private void Update()
        {
            string[] events = pendingEvents.ToArray();
            pendingEvents.Clear();
            foreach (string function in events) gameObject.SendMessage(function);
        }
    }

    public enum ParticleSystemSimulationSpace { Local, World }

    /// <summary>Play emits maxParticles at once; they move by their velocity until duration ends.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 1, startSpeed = 1;
        private Color startColor = Color.white;
        private int maxParticles = 10;
        private ParticleSystemSimulationSpace simulationSpace;
        [NonSerialized] private List<Particle> particles = new List<Particle>();
        [NonSerialized] private float time;
        public bool isPlaying { get; private set; }
        public MainModule main => new MainModule { system = this };

        public void Play()
        {
            isPlaying = true;
            time = 0;
            Vector3 origin = simulationSpace == ParticleSystemSimulationSpace.Local ? Vector3.zero : transform.position;
            particles = Enumerable.Range(0, maxParticles).Select(i => new Particle { position = origin, velocity = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * startSpeed }).ToList();
        }

        public int GetParticles(Particle[] buffer)
        {
            int count = Math.Min(buffer.Length, particles.Count);
            particles.CopyTo(0, buffer, 0, count);
            return count;
        }

        public void SetParticles(Particle[] buffer, int size) => particles = buffer.Take(size).ToList();

        private void Update()
        {
            if (!isPlaying) return;
            time += Time.deltaTime;
            particles = particles.Select(p => new Particle { position = p.position + p.velocity * Time.deltaTime, velocity = p.velocity }).ToList();
            if (time >= duration)
            {
                isPlaying = false;
                particles.Clear();
            }
        }

        public struct Particle
        {
            public Vector3 position, velocity;
        }

        public struct MainModule
        {
            internal ParticleSystem system;
            public Color startColor { get => system.startColor; set => system.startColor = value; }
            public int maxParticles { get => system.maxParticles; set => system.maxParticles = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => system.simulationSpace; set => system.simulationSpace = value; }
        }
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true for good in this stub, while in Unity it turns false when the clip
        /// ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }
}
