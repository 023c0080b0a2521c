// Stand-in for the Unity engine's services and built-in components (UnityEngine): time, input, screen, logging,
// application, PlayerPrefs (kept in one file that the host names), Resources (blank placeholder textures), an
// orthographic camera, raycasts over box colliders, text meshes, renderers, lights and audio sources that play
// for their clip's length. A plain working replacement holding only the members the game calls; nothing is drawn
// or heard.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return (float)Player.time; } }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Player.Log.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Player.Log.WriteLine("ERROR: " + message);
        }
    }

    public static class Application
    {
        public static void Quit()
        {
            Player.Log.WriteLine("Application.Quit");
            // This only sets QuitRequested and frames go on running until the host stops stepping,
            // whereas Unity ends the application.
            Player.QuitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // The address is only logged; Unity opens it in the system's browser.
            Player.Log.WriteLine("OpenURL " + url);
        }

        /// <summary>No scene files exist here: the name is only printed.</summary>
        public static void LoadLevel(string name)
        {
            Player.Log.WriteLine("LoadLevel " + name);
        }

        public static void LoadLevelAdditive(string name)
        {
            Player.Log.WriteLine("LoadLevelAdditive " + name);
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 800;
        public static float dpi { get; internal set; } = 160;
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
    }

    public static class Input
    {
        public static bool GetKeyDown(KeyCode key)
        {
            return Player.keysDown.Contains(key);
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();
        static string path;

        /// <summary>The host names the file; what it holds is loaded and every change is written back.</summary>
        public static void UseFile(string filePath)
        {
            path = filePath;
            values = File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
                : new Dictionary<string, string>();
        }

        static void Write()
        {
            if (path != null)
            {
                File.WriteAllText(path, JsonSerializer.Serialize(values));
            }
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static int GetInt(string key, int defaultValue)
        {
            string value;
            int result;
            // Every value is kept as a string, so GetInt parses whatever a key holds, even one set
            // with SetString, where Unity keeps ints and strings apart and gives the default.
            return values.TryGetValue(key, out value) && int.TryParse(value, out result) ? result : defaultValue;
        }

        public static string GetString(string key)
        {
            string value;
            return values.TryGetValue(key, out value) ? value : string.Empty;
        }

        public static void SetString(string key, string value)
        {
            values[key] = value;
            // Every change is written to the file at once, where Unity writes preferences on
            // PlayerPrefs.Save or when the application quits.
            Write();
        }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
            Write();
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public enum TextureFormat
    {
        Alpha8, ARGB4444, RGB24, RGBA32, ARGB32, DXT1, DXT5, RGBA4444, PVRTC_RGB4, PVRTC_RGBA4, ATC_RGB4, ATC_RGBA8
    }

    public class Texture2D : Texture
    {
        public TextureFormat format = TextureFormat.RGBA32;
        public int mipmapCount = 1;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    /// <summary>No art is shipped: every path loads a blank placeholder texture.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Texture2D> loaded = new Dictionary<string, Texture2D>();

        public static Object Load(string path)
        {
            Texture2D texture;
            if (!loaded.TryGetValue(path, out texture))
            {
                texture = new Texture2D(1, 1);
                texture.name = path;
                loaded[path] = texture;
            }
            return texture;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            // The type is ignored and the placeholder texture comes back whatever type is asked
            // for, where Unity returns only an asset of that type or null.
            return Load(path);
        }

        public static void UnloadAsset(Object assetToUnload)
        {
            loaded.Remove(assetToUnload.name);
        }

        /// <summary>
        /// Does nothing in this stub; Unity frees assets that nothing references any more.
        /// </summary>
        public static void UnloadUnusedAssets()
        {
        }

        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            // Only textures handed out by Load are found, where Unity returns every loaded object
            // of the type, scene objects included.
            return loaded.Values.Where(type.IsInstanceOfType).ToArray();
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        public float distance;
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        public Vector3 center = Vector3.zero;
    }

    public static class Physics
    {
        /// <summary>The nearest enabled box collider of an active object along the ray (boxes do not rotate).</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float best = float.MaxValue;
            foreach (GameObject g in Player.AllObjects().Where(o => o.activeInHierarchy).ToArray())
            {
                foreach (BoxCollider box in g.GetComponents<BoxCollider>())
                {
                    float distance;
                    if (box.enabled && Hit(ray, box, out distance) && distance < best)
                    {
                        best = distance;
                        hitInfo.collider = box;
                        hitInfo.distance = distance;
                        hitInfo.point = ray.origin + ray.direction * distance;
                    }
                }
            }
            return hitInfo.collider != null;
        }

        static bool Hit(Ray ray, BoxCollider box, out float distance)
        {
            Vector3 scale = box.transform.lossyScale;
            Vector3 center = box.transform.position + Vector3.Scale(scale, box.center);
            Vector3 half = Vector3.Scale(scale, box.size) * 0.5f;
            float near = 0f;
            float far = float.MaxValue;
            distance = 0f;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] c = { center.x, center.y, center.z };
            float[] h = { Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z) };
            for (int axis = 0; axis < 3; axis++)
            {
                float min = c[axis] - h[axis];
                float max = c[axis] + h[axis];
                if (Math.Abs(d[axis]) < 1e-9f)
                {
                    if (o[axis] < min || o[axis] > max)
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (min - o[axis]) / d[axis];
                float t2 = (max - o[axis]) / d[axis];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (far < near)
                {
                    return false;
                }
            }
            // A ray that starts inside a box hits it at distance 0 here, where Unity does not
            // report a collider that contains the ray's origin.
            distance = near;
            return true;
        }
    }

    /// <summary>An orthographic camera: orthographicSize is half the view height in world units.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public Rect rect = new Rect(0, 0, 1, 1);

        public static Camera main
        {
            get
            {
                // The first enabled camera on an active object is taken whatever its tag, where
                // Unity picks the enabled camera tagged MainCamera.
                return Player.AllObjects().Where(o => o.activeInHierarchy)
                    .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }

        Rect PixelRect
        {
            get
            {
                float x0 = Math.Max(0f, rect.x);
                float y0 = Math.Max(0f, rect.y);
                float x1 = Math.Min(1f, rect.x + rect.width);
                float y1 = Math.Min(1f, rect.y + rect.height);
                return new Rect(x0 * Screen.width, y0 * Screen.height, (x1 - x0) * Screen.width, (y1 - y0) * Screen.height);
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Rect pixels = PixelRect;
            float aspect = pixels.width / pixels.height;
            Vector3 eye = transform.position;
            float vx = (position.x - pixels.x) / pixels.width;
            float vy = (position.y - pixels.y) / pixels.height;
            return new Vector3(eye.x + (vx * 2f - 1f) * orthographicSize * aspect, eye.y + (vy * 2f - 1f) * orthographicSize, eye.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Rect pixels = PixelRect;
            float aspect = pixels.width / pixels.height;
            Vector3 eye = transform.position;
            float vx = ((position.x - eye.x) / (orthographicSize * aspect) + 1f) / 2f;
            float vy = ((position.y - eye.y) / orthographicSize + 1f) / 2f;
            return new Vector3(pixels.x + vx * pixels.width, pixels.y + vy * pixels.height, position.z - eye.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 world = ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
            // The ray always points along +z from the camera's depth, ignoring any camera
            // rotation, where Unity casts along the camera's forward direction.
            return new Ray(new Vector3(world.x, world.y, transform.position.z), new Vector3(0, 0, 1));
        }
    }

    public class Material : Object
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        Material ownMaterial;

        public Material material
        {
            get { return ownMaterial ?? (ownMaterial = new Material()); }
            set { ownMaterial = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class TextMesh : Component
    {
        public string text = string.Empty;
    }

    public class Light : Behaviour
    {
    }

    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    /// <summary>Plays nothing aloud: a play lasts its clip's length, or until stopped when looping.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        bool playing;
        bool paused;
        double startedAt;
        double pausedAt;

        public bool isPlaying
        {
            get
            {
                return playing && !paused && gameObject.activeInHierarchy && clip != null
                    && (loop || Player.time < startedAt + clip.length);
            }
        }

        public void Play()
        {
            Play(0);
        }

        /// <summary>The delay counts samples at 44100 Hz, as in Unity.</summary>
        public void Play(ulong delay)
        {
            if (clip == null)
            {
                return;
            }
            playing = true;
            paused = false;
            startedAt = Player.time + delay / 44100.0;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }

        public void Pause()
        {
            if (isPlaying)
            {
                paused = true;
                pausedAt = Player.time;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                paused = false;
                startedAt += Player.time - pausedAt;
            }
        }
    }
}
