// Stand-in for the Unity engine (not Unity's code): drawing, sound, animation, particles and the microphone are devices
// here and only keep their state.
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material instance;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material material => instance ?? (instance = new Material());
        /// <summary>
        /// A plain Renderer, and so a MeshRenderer, has zero-size bounds at its position, unlike
        /// Unity, which bounds the drawn geometry.
        /// </summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
        public override Bounds bounds => sprite == null ? base.bounds : Bounds.Around(new[] { sprite.bounds.min, sprite.bounds.max,
            new Vector3(sprite.bounds.min.x, sprite.bounds.max.y), new Vector3(sprite.bounds.max.x, sprite.bounds.min.y) }.Select(transform.TransformPoint).ToArray());
    }

    public class MeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer { }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>
        /// The texture is dropped and the sprite keeps no reference to it, unlike Unity, where
        /// sprite.texture returns it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
            => new Sprite { rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };

        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
                var centre = new Vector3((rect.width / 2 - pivot.x) / pixelsPerUnit, (rect.height / 2 - pivot.y) / pixelsPerUnit, 0);
                return new Bounds(centre, size);
            }
        }
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        Color[] pixels;
        int width, height;
        public Texture2D(int width, int height) { Resize(width, height); }
        void Resize(int w, int h) { width = w; height = h; pixels = new Color[w * h]; }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color; }
        public void Apply() { }

        // Reads the image's size from a PNG or JPEG header; drawing is not simulated, so the pixels stay blank.
        public bool LoadImage(byte[] data)
        {
            if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                Resize(BigEndian(data, 16), BigEndian(data, 20));
                return true;
            }
            for (int i = 2; data.Length > 1 && data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length;)
            {
                if (data[i] != 0xFF) break;
                if (data[i + 1] >= 0xC0 && data[i + 1] <= 0xC3)
                {
                    Resize((data[i + 7] << 8) | data[i + 8], (data[i + 5] << 8) | data[i + 6]);
                    return true;
                }
                i += 2 + ((data[i + 2] << 8) | data[i + 3]);
            }
            return false;
        }

        static int BigEndian(byte[] d, int i) => (d[i] << 24) | (d[i + 1] << 16) | (d[i + 2] << 8) | d[i + 3];
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader, unlike Unity, which returns null for a shader it cannot
        /// find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }
    }

    public class Mesh : Object
    {
        Vector2[] uvs = new Vector2[0];
        public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = (Vector2[])value.Clone(); }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; } = new Mesh();
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// Clear does nothing, because this stub keeps no particles, unlike Unity, which removes
        /// all live particles.
        /// </summary>
        public void Clear() { }
    }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency == 0 ? 0 : (float)samples / frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
    }

    public class AudioSource : Behaviour
    {
        float started;
        bool playing;
        public AudioClip clip { get; set; }
        /// <summary>
        /// Volume is kept as given, unlike Unity, which clamps it to the range 0 to 1.
        /// </summary>
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool isPlaying => playing && (loop || clip == null || Time.time - started < clip.length);
        public void Play() { playing = true; started = Time.time; }
        public void Stop() => playing = false;
    }

    public class Animator : Behaviour
    {
        public string CurrentState { get; private set; }
        public void Play(string stateName) => CurrentState = stateName;
    }

    public static class Microphone
    {
        static bool recording;
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            recording = true;
            return AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
        }
        /// <summary>
        /// The device name is ignored, so one flag stands for every device, unlike Unity, which
        /// tracks each device separately.
        /// </summary>
        public static void End(string deviceName) => recording = false;
        public static bool IsRecording(string deviceName) => recording;
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        float fill = 1;
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }
}
