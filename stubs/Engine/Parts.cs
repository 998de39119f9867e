// Stand-in for the Unity engine (not Unity itself): camera, screen, 2D colliders, renderers, sprites, audio,
// particles, animator, GUI labels, resources, PlayerPrefs, application and scene loading.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// GAME_SCREEN is read as WIDTHxHEIGHT; a missing or malformed value gives 1080 by 1920,
        /// while Unity reports the real display size.
        /// </summary>
        static int Setting(int i, int fallback) { var s = Environment.GetEnvironmentVariable("GAME_SCREEN")?.Split('x'); return s != null && s.Length == 2 && int.TryParse(s[i], out var v) ? v : fallback; }
        public static int width => Setting(0, 1080);
        public static int height => Setting(1, 1920);
    }

    /// <summary>An orthographic camera: orthographicSize world units from the screen's middle to its top.</summary>
    public class Camera : Behaviour
    {
        public static Camera main;
        public float orthographicSize = 10;
        float UnitsPerPixel => 2 * orthographicSize / Screen.height;
        /// <summary>
        /// Assumes an unrotated orthographic camera and adds p.z to the camera's z; Unity also
        /// applies the camera's rotation and its perspective projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position + new Vector3((p.x - Screen.width / 2f) * UnitsPerPixel, (p.y - Screen.height / 2f) * UnitsPerPixel, p.z);
        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            var d = w - transform.position;
            return new Vector3(d.x / UnitsPerPixel + Screen.width / 2f, d.y / UnitsPerPixel + Screen.height / 2f, d.z);
        }
    }

    public class Collider2D : Behaviour { }
    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
        internal float WorldRadius { get { var s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
    }

    static class Physics2D
    {
        internal static HashSet<(CircleCollider2D, CircleCollider2D)> touching = new HashSet<(CircleCollider2D, CircleCollider2D)>();
        /// <summary>Raises OnTriggerEnter2D on both objects when two enabled circles begin to overlap.</summary>
        internal static void Step()
        {
            // Any two enabled, overlapping circles trigger, with no isTrigger or Rigidbody2D
            // check; no OnTriggerStay2D or OnTriggerExit2D is ever sent, unlike Unity.
            var all = Host.All<CircleCollider2D>().Where(c => c.enabled && c.gameObject.activeInHierarchy).ToList();
            var now = new HashSet<(CircleCollider2D, CircleCollider2D)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    Vector3 a = all[i].transform.position, b = all[j].transform.position;
                    if (new Vector2(a.x - b.x, a.y - b.y) is var d && Math.Sqrt(d.x * d.x + d.y * d.y) < all[i].WorldRadius + all[j].WorldRadius)
                        now.Add((all[i], all[j]));
                }
            foreach (var (a, b) in now.Where(p => !touching.Contains(p)).ToList())
            {
                foreach (var mb in a.gameObject.components.OfType<MonoBehaviour>().ToList()) if (a) Host.Send(mb, "OnTriggerEnter2D", b);
                foreach (var mb in b.gameObject.components.OfType<MonoBehaviour>().ToList()) if (b) Host.Send(mb, "OnTriggerEnter2D", a);
            }
            touching = now;
        }
    }

    public class Texture2D : Object
    {
        public int width, height;
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }
        /// <summary>Reads the width and height from a PNG's header.</summary>
        internal void ReadPng(byte[] png)
        {
            if (png == null || png.Length < 24) return;
            width = png[16] << 24 | png[17] << 16 | png[18] << 8 | png[19];
            height = png[20] << 24 | png[21] << 16 | png[22] << 8 | png[23];
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public float pixelsPerUnit = 100;
        /// <summary>
        /// The pivot is dropped, while Unity keeps it in Sprite.pivot and uses it in the sprite's
        /// bounds.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit, name = "" };
    }

    public class Renderer : Component
    {
        public Bounds bounds
        {
            get
            {
                // Bounds are centred on the transform's position, with pivot and rotation ignored;
                // any renderer that is not a SpriteRenderer with a sprite has zero size.
                var r = (this as SpriteRenderer)?.sprite?.rect ?? new Rect();
                var ppu = (this as SpriteRenderer)?.sprite?.pixelsPerUnit ?? 100;
                return new Bounds { center = transform.position, size = Vector3.Scale(new Vector3(r.width / ppu, r.height / ppu, 0), transform.lossyScale) };
            }
        }
    }
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class AudioClip : Object { }
    public class AudioSource : Behaviour
    {
        public bool mute, loop;
        public AudioClip clip;
        public AudioClip lastPlayed;
        public bool isPlaying;
        public void PlayOneShot(AudioClip c) { if (c != null) lastPlayed = c; }
        /// <summary>
        /// isPlaying stays true once set, with no Stop here; Unity clears it when a non-looping
        /// clip ends.
        /// </summary>
        public void Play() { isPlaying = true; lastPlayed = clip; }
    }

    /// <summary>Records what it was asked: particles emitted live one second; a system plays for one second from its first use.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 1f;
        float aliveUntil = -1;
        public int particleCount;
        public void Emit(int count) { particleCount += count; aliveUntil = Math.Max(aliveUntil, Time.time + 1f); }
        public void Play() => aliveUntil = Math.Max(aliveUntil, Time.time + duration);
        public bool IsAlive()
        {
            if (aliveUntil < 0) Play();
            return Time.time < aliveUntil;
        }
    }

    public class Animator : Behaviour
    {
        public string playing;
        /// <summary>
        /// Layer and normalizedTime are ignored, and only the state name is recorded.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) => playing = stateName;
    }

    public static class GUI
    {
        internal static List<string> labels = new List<string>();
        public static IReadOnlyList<string> Labels => labels;
        public static void Label(Rect position, string text) => labels.Add(text);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T));
    }

    /// <summary>Resources/ beside the build (or GAME_RESOURCES): a ScriptableObject is PATH.json, a sprite an image file.</summary>
    public static class Resources
    {
        internal static Dictionary<string, object> cache = new Dictionary<string, object>();
        static string Root => Environment.GetEnvironmentVariable("GAME_RESOURCES") ?? Path.Combine(AppContext.BaseDirectory, "Resources");

        public static Object Load(string path) => Load<Object>(path);
        public static T Load<T>(string path) where T : Object
        {
            if (!cache.TryGetValue(path, out var o))
            {
                var json = Path.Combine(Root, path + ".json");
                if (File.Exists(json)) o = ReadAsset(json);
                else if (Directory.Exists(Path.GetDirectoryName(Path.Combine(Root, path)))) o = Directory.GetFiles(Path.GetDirectoryName(Path.Combine(Root, path)), Path.GetFileName(path) + ".png").Select(ReadSprite).FirstOrDefault();
                cache[path] = o;
            }
            return o as T;
        }

        public static T[] LoadAll<T>(string folder) where T : Object
        {
            var dir = Path.Combine(Root, folder);
            if (!Directory.Exists(dir)) return new T[0];
            // Only .png files are listed, as sprites in ordinal order, so JSON assets in the
            // folder are never returned; Unity's LoadAll returns every asset of type T in the
            // folder.
            return Directory.GetFiles(dir, "*.png").OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Load<Sprite>(Path.Combine(folder, Path.GetFileNameWithoutExtension(f))) as object).OfType<T>().ToArray();
        }

        static Object ReadAsset(string file)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(file));
            var typeName = doc.RootElement.GetProperty("m_Script").GetString();
            var type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
            return (Object)JsonSerializer.Deserialize(doc.RootElement.GetRawText(), type, new JsonSerializerOptions { IncludeFields = true });
        }

        static Sprite ReadSprite(string file)
        {
            var tex = new Texture2D(0, 0, TextureFormat.RGBA32, false);
            tex.ReadPng(File.ReadAllBytes(file));
            return new Sprite { texture = tex, rect = new Rect(0, 0, tex.width, tex.height), name = Path.GetFileNameWithoutExtension(file) };
        }
    }

    /// <summary>Kept in playerprefs.json under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static string File_ => Path.Combine(Application.persistentDataPath, "playerprefs.json");
        static Dictionary<string, int> Read() => File.Exists(File_) ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(File_)) : new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue = 0) => Read().TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value)
        {
            var all = Read(); all[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(File_, JsonSerializer.Serialize(all));
        }
    }

    public static class Application
    {
        /// <summary>GAME_SAVES, else saves/ in the working folder.</summary>
        public static string persistentDataPath => Environment.GetEnvironmentVariable("GAME_SAVES") ?? Path.GetFullPath("saves");
        /// <summary>
        /// Always LinuxPlayer, whatever machine runs the build.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static List<string> openedUrls = new List<string>();
        /// <summary>Records the address; the app loses focus to the browser and gets it back on the next frame.</summary>
        public static void OpenURL(string url)
        {
            openedUrls.Add(url);
            Debug.Log("Opened " + url);
            Host.frameActions.Add(() => { Host.Broadcast("OnApplicationFocus", false); Host.Broadcast("OnApplicationFocus", true); });
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Host.LoadScene(sceneName);
    }
}
