// Stand-in for UnityEngine's plain data parts (rendering, physics, animation, audio, GUI, text assets, web
// requests and social reports): they hold their values, print or record what they are asked to do, and do
// the little work that the game's scripts rely on. There is no renderer, physics engine or sound device.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        public Material(Material source) { color = source.color; name = source.name; }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_SharedMaterial;
        Material instance;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material sharedMaterial { get => instance ?? m_SharedMaterial; set { m_SharedMaterial = value; instance = null; } }
        /// <summary>The object's own material, made on first use from the shared one, as Unity does.</summary>
        public Material material
        {
            get => instance ??= m_SharedMaterial != null ? new Material(m_SharedMaterial) : new Material();
        }
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Color[] colors = new Color[0];
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Light : Behaviour
    {
        public float intensity = 1f;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float orthographicSize = 5f;
        public bool orthographic;
    }

    public class TrailRenderer : Renderer
    {
        /// <summary>Forgets the points drawn so far; with no renderer here the trail keeps none.</summary>
        public void Clear() { }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;
        public Texture2D(int width, int height)
        {
            this.width = width; this.height = height;
            pixels = new Color[width * height];
        }
        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        public Color GetPixel(int x, int y) => pixels[y * width + x];
        /// <summary>
        /// Apply does nothing here; in Unity it uploads the set pixels to the GPU.
        /// </summary>
        public void Apply() { }
        /// <summary>Takes the size of a PNG image; its pixels are not decoded (there is no renderer).</summary>
        public bool LoadImage(byte[] data)
        {
            // Only PNG is accepted here, while Unity's LoadImage also reads JPG.
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            int BigEndian(int at) => data[at] << 24 | data[at + 1] << 16 | data[at + 2] << 8 | data[at + 3];
            width = BigEndian(16); height = BigEndian(20);
            pixels = new Color[width * height];
            return true;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
        public override string ToString() => text;
    }

    public class AnimationClip : Object
    {
        public float length = 1f;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip;
    }

    /// <summary>Holds the parameters that scripts set; the clip is the one that its current state plays.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        public AnimationClip currentClip = new AnimationClip();

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                return hash;
            }
        }
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => bools.TryGetValue(id, out bool v) && v;
        /// <summary>A trigger stays set (and reads true through GetBool) until it is reset.</summary>
        public void SetTrigger(string name) => SetBool(name, true);
        /// <summary>
        /// The layer index is ignored: every layer reports the same clip, where Unity reports the
        /// clips of the given layer.
        /// </summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) =>
            currentClip == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = currentClip } };
    }

    public class AudioClip : Object
    {
        /// <summary>
        /// Only the name is kept; the length, channels, frequency and stream arguments are ignored,
        /// where Unity makes a clip of that size.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name };
    }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        /// <summary>
        /// Nothing is played: the volume scale and the source's volume are ignored and only the
        /// clip's name is printed.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale) => EngineHost.Print("Sound: " + clip?.name);
    }

    public class Collider : Component { }

    public class BoxCollider : Collider { }

    public class Rigidbody : Component
    {
        internal static readonly List<Rigidbody> all = new List<Rigidbody>();
        public Vector3 velocity;
        public Rigidbody() { all.Add(this); }

        /// <summary>
        /// Pushes the body away from the explosion, weaker with distance and nothing past the radius; the upwards
        /// modifier lowers the explosion's centre, which lifts what it pushes. The force acts for one physics step.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
            Vector3 centre = explosionPosition - new Vector3(0f, upwardsModifier, 0f);
            Vector3 away = transform.position - centre;
            float distance = Vector3.Distance(transform.position, explosionPosition);
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 direction = away.sqrMagnitude > 0f ? away.normalized : Vector3.up;
            // There is no mass here, so the push matches that of a body with mass 1 under Unity's
            // default force mode.
            velocity += direction * (explosionForce * falloff * Physics.fixedDeltaTime);
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        internal const float fixedDeltaTime = 0.02f;

        /// <summary>
        /// An object counts when its position lies within the radius, whatever the size of its
        /// colliders and whether they are enabled; Unity tests the collider shapes themselves.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius) =>
            EngineHost.LiveObjects.Where(g => g.activeInHierarchy && Vector3.Distance(g.transform.position, position) <= radius)
                .SelectMany(g => g.GetComponents<Collider>()).ToArray();

        /// <summary>Moves every body of the running scene by its velocity, under gravity.</summary>
        internal static void Step()
        {
            Rigidbody.all.RemoveAll(b => b.destroyed);
            foreach (Rigidbody body in Rigidbody.all)
            {
                if (body.gameObject == null || !body.gameObject.live || !body.gameObject.activeInHierarchy) continue;
                // Each body moves by the frame's deltaTime, not by a fixed physics step as in
                // Unity.
                body.velocity += gravity * Time.deltaTime;
                body.transform.position += body.velocity * Time.deltaTime;
            }
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class GUIStyleState
    {
        public Color textColor;
    }

    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }

    /// <summary>Immediate-mode drawing: what OnGUI draws in a frame is recorded in Drawn.</summary>
    public static class GUI
    {
        public struct DrawCall
        {
            public Texture texture;
            public string text;
        }
        public static readonly List<DrawCall> Drawn = new List<DrawCall>();
        internal static void BeginFrame() => Drawn.Clear();
        public static void DrawTexture(Rect position, Texture image) => Drawn.Add(new DrawCall { texture = image });
        public static void Label(Rect position, string text, GUIStyle style) => Drawn.Add(new DrawCall { text = text });
    }

    /// <summary>A web request: a real HTTP GET, done when the request is made (through HttpClient.DefaultProxy, which the HTTP_PROXY setting fills).</summary>
    public class WWW : CustomYieldInstruction
    {
        public string text { get; } = "";
        public string error { get; }
        public override bool keepWaiting => false;

        public WWW(string url)
        {
            try
            {
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                using HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult();
                text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e) { error = e.InnerException?.Message ?? e.Message; }
        }

        /// <summary>Escapes text for a URL, spaces as '+'.</summary>
        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
    }

    public static class Social
    {
        public static Local Active = new Local();
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
    }
}

namespace UnityEngine.SocialPlatforms
{
    /// <summary>The local social platform: it prints and records each report and answers success.</summary>
    public class Local
    {
        public readonly List<(string board, long score)> Scores = new List<(string, long)>();
        public readonly List<(string id, double progress)> Progress = new List<(string, double)>();

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            Scores.Add((board, score));
            EngineHost.Print("ReportScore: " + board + " " + score);
            callback?.Invoke(true);
        }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            Progress.Add((achievementID, progress));
            EngineHost.Print("ReportProgress: " + achievementID + " " + progress);
            callback?.Invoke(true);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        /// <summary>
        /// Every name is accepted and true is returned; Unity returns false for a parameter the
        /// mixer does not expose.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            EngineHost.Print("Mixer: " + name + " = " + value);
            return true;
        }
        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }

    public class AudioMixerSnapshot : Object
    {
        public void TransitionTo(float timeToReach) => EngineHost.Print("Mixer snapshot: " + name + " in " + timeToReach + " s");
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (UnityAction a in listeners.ToList()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized] readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToList()) a(arg0); }
    }
}
