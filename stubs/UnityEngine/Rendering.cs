// Stand-in for the Unity engine: materials, renderers, lights, cameras, particles and textures as plain data, no drawing.
using System.Collections.Generic;

namespace UnityEngine
{
    // A material is a name and named colours; there are no shaders.
    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Material(string name) { this.name = name; }

        public Material(Material source)
        {
            name = source.name;
            foreach (KeyValuePair<string, Color> kv in source.colors) colors[kv.Key] = kv.Value;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        // A colour never set reads as (0,0,0,0), as Unity gives for a missing property.
        public Color GetColor(string name)
        {
            Color c;
            return colors.TryGetValue(name, out c) ? c : default(Color);
        }

        public void SetColor(string name, Color value) { colors[name] = value; }
    }

    public class Renderer : Component
    {
        bool isEnabled = true;
        Material[] mats = new Material[0];  // shared materials, or this renderer's own copies once instanced
        bool instanced;

        public bool enabled { get { return isEnabled; } set { isEnabled = value; } }

        public Material[] sharedMaterials
        {
            get { return (Material[])mats.Clone(); }
            set { mats = value == null ? new Material[0] : (Material[])value.Clone(); instanced = false; }
        }

        public Material sharedMaterial
        {
            get { return mats.Length > 0 ? mats[0] : null; }
            set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; }
        }

        // Unity hands back per-renderer copies: the shared materials are cloned on first access.
        public Material[] materials
        {
            get
            {
                if (!instanced)
                {
                    for (int i = 0; i < mats.Length; i++)
                        if (mats[i] != null) mats[i] = new Material(mats[i]);
                    instanced = true;
                }
                return (Material[])mats.Clone();
            }
            set { sharedMaterials = value; }
        }

        public Material material
        {
            get { Material[] m = materials; return m.Length > 0 ? m[0] : null; }
            set { sharedMaterial = value; }
        }

        // A clone starts from the original's materials and makes its own copies on first access.
        internal override void OnCloned() { instanced = false; }
    }

    public class MeshRenderer : Renderer { }

    public class Light : Behaviour
    {
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
    }

    public class Camera : Behaviour
    {
        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.All)
                {
                    if (!go.activeInHierarchy || go.tag != "MainCamera") continue;
                    foreach (Component c in go.components)
                    {
                        Camera cam = c as Camera;
                        if (cam != null && cam.enabled) return cam;
                    }
                }
                return null;
            }
        }
    }

    // Plays for main.duration seconds (scaled time), or until Stop when looping. Emits nothing.
    public class ParticleSystem : Component
    {
        bool looping = true;
        float durationValue = 1f;
        bool playAtStart = true;
        bool playing;
        bool started;
        float playTime;

        public struct MainModule
        {
            readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }
            public float duration { get { return ps.durationValue; } set { ps.durationValue = value; } }
            public bool loop { get { return ps.looping; } set { ps.looping = value; } }
            public bool playOnAwake { get { return ps.playAtStart; } set { ps.playAtStart = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }
        public bool loop { get { return looping; } set { looping = value; } }  // Unity's old property
        public bool playOnAwake { get { return playAtStart; } set { playAtStart = value; } }
        public bool isPlaying { get { return playing; } }

        public void Play()
        {
            started = true;
            if (!playing) { playing = true; playTime = 0f; }
        }

        public void Stop() { started = true; playing = false; }

        internal override void OnTick()
        {
            if (!started) { started = true; if (playAtStart) Play(); }
            if (!playing) return;
            playTime += Time.deltaTime;
            if (!looping && playTime >= durationValue) playing = false;
        }

        internal override void OnCloned() { playing = false; started = false; playTime = 0f; }
    }

    public static class RenderSettings
    {
        public static Material skybox;
        public static Color ambientLight;
        public static Color fogColor;
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        // Named after its texture (Unity leaves it empty) so a printed screen shows what it is.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }
}
