// A plain stand-in for the Unity engine, written from what the game's scripts call: vectors and
// colours, the mouse, the camera, the 2D raycast, scene loading and the player preferences.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => default;
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color Lerp(Color from, Color to, float t) => new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
        public override string ToString() => FormattableString.Invariant($"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})");
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color color, float time)
        {
            this.color = color;
            this.time = time;
        }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys;

        // The colour between the keys around the time.
        public Color Evaluate(float time)
        {
            GradientColorKey from = colorKeys.LastOrDefault(k => k.time <= time, colorKeys[0]);
            GradientColorKey to = colorKeys.FirstOrDefault(k => k.time >= time, colorKeys[^1]);
            return Color.Lerp(from.color, to.color, to.time == from.time ? 0 : (time - from.time) / (to.time - from.time));
        }
    }

    public static class Input
    {
        internal static bool clicked;

        // Stand-in only: the host moves the mouse, and a click is seen by the next frame.
        public static Vector3 mousePosition { get; set; }
        public static void Click() => clicked = true;

        public static bool GetMouseButtonDown(int button) => button == 0 && clicked;
    }

    public class Camera : Component
    {
        /// <summary>
        /// In this stub any active camera counts as main, unlike Unity, which takes one tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => FindObjectOfType<Camera>();

        // One world unit a pixel, the camera at the origin.
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class Collider2D : Component
    {
        public Vector2 size;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        // The scripts cast with no direction: the hit is the active box that holds the point.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => new RaycastHit2D
        {
            collider = GameObject.ActiveComponents<Collider2D>().FirstOrDefault(c => Math.Abs(origin.x - c.transform.position.x) <= c.size.x / 2 && Math.Abs(origin.y - c.transform.position.y) <= c.size.y / 2)
        };
    }

    // Kept as "key<tab>value" lines in a file beside the program, read again by the next run.
    public static class PlayerPrefs
    {
        static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt");
        static readonly Dictionary<string, string> prefs = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('\t')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();

        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static string GetString(string key) => prefs.GetValueOrDefault(key, "");
        public static float GetFloat(string key) => float.Parse(prefs.GetValueOrDefault(key, "0"), CultureInfo.InvariantCulture);
        public static int GetInt(string key) => int.Parse(prefs.GetValueOrDefault(key, "0"));
        public static void SetString(string key, string value) => prefs[key] = value;
        public static void SetFloat(string key, float value) => prefs[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetInt(string key, int value) => prefs[key] = value.ToString();
        public static void DeleteAll() => prefs.Clear();
        public static void Save() => File.WriteAllLines(file, prefs.Select(p => p.Key + "\t" + p.Value));
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active;

        // Stand-in only: the host builds the objects of the scene with this build index.
        public static Action<int> sceneBuilder;

        public static Scene GetActiveScene() => active;

        public static void LoadScene(int sceneBuildIndex)
        {
            // This stub builds the new scene at once, unlike Unity, where LoadScene completes in
            // the next frame.
            foreach (GameObject go in GameObject.all.Where(g => !g.transform.root.gameObject.kept).ToArray())
            {
                Object.Destroy(go);
            }
            active = new Scene { buildIndex = sceneBuildIndex };
            sceneBuilder(sceneBuildIndex);
        }
    }
}
