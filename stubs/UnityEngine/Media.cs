// Stand-in for the Unity engine: not Unity's code, written from what src/ calls. There is no screen, so
// rendering only keeps state; textures encode real JPEGs (StbImageWriteSharp), audio keeps a clock, and WWW
// makes real HTTP requests.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = new Color(1, 1, 1, 1);

        public bool SetPass(int pass) => true;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material = new Material();
    }

    public class MeshRenderer : Renderer { }

    public enum StereoTargetEyeMask { None, Left, Right, Both }

    public class Camera : Behaviour
    {
        public StereoTargetEyeMask stereoTargetEye = StereoTargetEyeMask.Both;

        public static Camera[] allCameras =>
            EngineLoop.objects.Where(o => o.activeSelf).Select(o => o.GetComponent<Camera>()).Where(c => c != null && c.enabled).ToArray();

        public static Camera main => allCameras.FirstOrDefault();

        public void ResetAspect() { }
    }

    /// <summary>Immediate-mode drawing: nothing to draw on, so each call does nothing.</summary>
    public static class GL
    {
        public const int QUADS = 7;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadOrtho() { }
        public static void Color(Color c) { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Vertex3(float x, float y, float z) { }
    }

    public enum TextureFormat { RGBA32, DXT1 }

    /// <summary>Its pixels are blank.</summary>
    public class Texture2D : Object
    {
        readonly int width, height;

        public Texture2D(int width, int height, TextureFormat textureFormat = TextureFormat.RGBA32, bool mipChain = true)
        {
            this.width = width;
            this.height = height;
        }

        public byte[] EncodeToJPG(int quality = 75)
        {
            var jpeg = new MemoryStream();
            new ImageWriter().WriteJpg(new byte[width * height * 4], width, height, ColorComponents.RedGreenBlueAlpha, jpeg, quality);
            return jpeg.ToArray();
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>It plays nothing; its clock runs with game time while it plays.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        float offset, since;

        public float time
        {
            get => isPlaying ? offset + Time.time - since : offset;
            set
            {
                offset = value;
                since = Time.time;
            }
        }

        public void Play()
        {
            if (!isPlaying)
                since = Time.time;
            isPlaying = true;
        }

        public void Pause()
        {
            offset = time;
            isPlaying = false;
        }

        public void Stop()
        {
            offset = 0;
            isPlaying = false;
        }
    }

    /// <summary>A real HTTP GET; error is set when it fails or the status is not 2xx.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient http = new HttpClient();
        readonly Task request;
        public string error { get; private set; }
        public int bytesDownloaded { get; private set; }

        public WWW(string url) => request = Get(url);

        async Task Get(string url)
        {
            try
            {
                using (var response = await http.GetAsync(url).ConfigureAwait(false))
                {
                    bytesDownloaded = (await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false)).Length;
                    if (!response.IsSuccessStatusCode)
                        error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        public override bool keepWaiting => !request.IsCompleted;

        /// <summary>Holds nothing to release: the body is dropped once it is counted.</summary>
        public void Dispose() { }
    }
}
