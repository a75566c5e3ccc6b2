// Stand-in for the Unity engine's assets and scene components: resources loaded from the Resources
// folder beside the program, cameras (orthographic screen-to-world), and renderers, particles,
// cloth, animators and audio sources that keep the values set on them and answer them back.
// Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class Sprite : Object { }
    public class Texture : Object { }

    public class Texture2D : Texture
    {
        public static Texture2D whiteTexture { get; } = new Texture2D { name = "white" };
    }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
    }

    public class AudioClip : Object { }
    public class RuntimeAnimatorController : Object { }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        public bool isDone { get { return IsDone(); } }
        internal virtual bool IsDone() { return done; }
    }

    public class ResourceRequest : AsyncOperation
    {
        readonly int readyFrame = Engine.frame + 1;
        readonly Object loaded;

        internal ResourceRequest(Object loaded) { this.loaded = loaded; }

        /// <summary>Null when the path has no file of the asked type.</summary>
        public Object asset { get { return loaded; } }
        internal override bool IsDone() { return Engine.frame >= readyFrame; }
    }

    /// <summary>Reads the files under the Resources folder copied beside the program: text as a TextAsset, an image as a Sprite.</summary>
    public class Resources
    {
        static Object Load(string path, Type type)
        {
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string name = Path.GetFileName(path);
            if (!Directory.Exists(dir))
                return null;
            foreach (string file in Directory.GetFiles(dir, name + ".*"))
            {
                string ext = Path.GetExtension(file).ToLowerInvariant();
                bool image = ext == ".png" || ext == ".jpg";
                if (type == typeof(TextAsset) && !image)
                    return new TextAsset(File.ReadAllText(file)) { name = name };
                if (type == typeof(Sprite) && image)
                    return new Sprite { name = name };
            }
            return null;
        }

        public static ResourceRequest LoadAsync(string path, Type type) { return new ResourceRequest(Load(path, type)); }
        public static ResourceRequest LoadAsync<T>(string path) where T : Object { return LoadAsync(path, typeof(T)); }
        /// <summary>
        /// Does nothing in this stub, unlike Unity, which unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
    }

    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3 }

    /// <summary>Always orthographic: the viewport rect and orthographicSize map pixels to world units.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; }

        float UnitsPerPixel { get { return orthographicSize / (rect.height * Screen.height / 2f); } }
        Vector2 Centre { get { return new Vector2((rect.x + rect.width / 2f) * Screen.width, (rect.y + rect.height / 2f) * Screen.height); } }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 c = Centre;
            Vector3 local = new Vector3((position.x - c.x) * UnitsPerPixel, (position.y - c.y) * UnitsPerPixel, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>z is the depth along the camera's forward.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 c = Centre;
            return new Vector3(local.x / UnitsPerPixel + c.x, local.y / UnitsPerPixel + c.y, local.z);
        }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material material { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        Color[] cols = new Color[0];

        public Vector3[] vertices { get { return (Vector3[])verts.Clone(); } set { verts = (Vector3[])value.Clone(); } }
        public Color[] colors { get { return (Color[])cols.Clone(); } set { cols = (Color[])value.Clone(); } }
        public int[] triangles { get; set; } = new int[0];

        public void Clear()
        {
            verts = new Vector3[0];
            cols = new Color[0];
            triangles = new int[0];
        }

        /// <summary>
        /// Empty in this stub, unlike Unity, which recomputes the mesh's bounds from its vertices.
        /// </summary>
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    public class Gradient : IDeepCopy
    {
        GradientColorKey[] colors = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] alphas = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys { get { return (GradientColorKey[])colors.Clone(); } }
        public GradientAlphaKey[] alphaKeys { get { return (GradientAlphaKey[])alphas.Clone(); } }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            colors = (GradientColorKey[])colorKeys.Clone();
            alphas = (GradientAlphaKey[])alphaKeys.Clone();
        }

        object IDeepCopy.Copy(Dictionary<Object, Object> map)
        {
            Gradient g = new Gradient();
            g.SetKeys(colors, alphas);
            return g;
        }
    }

    public class ParticleSystem : Component
    {
        /// <summary>Colour over lifetime in gradient mode when set; null means a single colour.</summary>
        public Gradient lifetimeGradient;

        public bool isPlaying { get; private set; }
        /// <summary>
        /// Clear does nothing, and Play and Stop only flip isPlaying; no particle is ever emitted
        /// or removed, unlike Unity, where these start, stop and clear the live particles.
        /// </summary>
        public void Clear() { }
        public void Stop() { isPlaying = false; }
        public void Play() { isPlaying = true; }

        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        /// <summary>A copy of the module still writes through to its particle system.</summary>
        public struct ColorOverLifetimeModule
        {
            readonly ParticleSystem system;
            internal ColorOverLifetimeModule(ParticleSystem system) { this.system = system; }

            public MinMaxGradient color
            {
                get { return new MinMaxGradient(system.lifetimeGradient); }
                set { system.lifetimeGradient = value.gradient; }
            }
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Gradient gradient) { this.gradient = gradient; }
            public Gradient gradient { get; }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }
    }

    public class CapsuleCollider : Component { }

    public class Cloth : Component
    {
        public CapsuleCollider[] capsuleColliders { get; set; }
        public bool fadingEnabled { get; private set; } = true;
        /// <summary>
        /// The interpolation time is ignored and the flag changes at once, and ClearTransformMotion
        /// does nothing, unlike Unity's cloth, which fades over the given time and resets the
        /// cloth's motion.
        /// </summary>
        public void SetEnabledFading(bool enabled, float interpolationTime) { fadingEnabled = enabled; }
        public void ClearTransformMotion() { }
    }

    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; internal set; }
    }

    /// <summary>No controller runs: a state played on a layer stays until another is played.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<int, int> states = new Dictionary<int, int>();
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<string, int> layers = new Dictionary<string, int>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;

        /// <summary>FNV-1a, so a name always gives the same hash.</summary>
        public static int StringToHash(string name)
        {
            uint h = 2166136261;
            foreach (char c in name)
                h = (h ^ c) * 16777619;
            return (int)h;
        }

        public void Play(string stateName) { Play(StringToHash(stateName)); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }
        /// <summary>
        /// The normalized time is ignored and any layer below 0 is stored as layer 0. Unlike Unity,
        /// no controller is consulted, so a hash naming no state is stored just the same.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime) { states[Math.Max(layer, 0)] = stateNameHash; }

        public void SetBool(int id, bool value) { floats[id] = value ? 1f : 0f; }
        public void SetTrigger(int id) { floats[id] = 1f; }
        public void SetFloat(int id, float value) { floats[id] = value; }

        /// <summary>
        /// An unknown name is given the next index, counting from 1, and remembered. Unity instead
        /// takes layer indices from the controller and returns -1 for a name it lacks.
        /// </summary>
        public int GetLayerIndex(string layerName)
        {
            if (!layers.TryGetValue(layerName, out int index))
                layers[layerName] = index = layers.Count + 1;
            return index;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            states.TryGetValue(layerIndex, out int hash);
            return new AnimatorStateInfo { shortNameHash = hash };
        }
    }

    public class AudioSource : Behaviour
    {
        internal readonly List<AudioClip> oneShots = new List<AudioClip>();

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        /// <summary>
        /// Only records the clip, which Host.Show lists once and then clears; nothing plays, unlike
        /// Unity.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { oneShots.Add(clip); }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
