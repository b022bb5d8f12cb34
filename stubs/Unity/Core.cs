// A plain stand-in for the Unity engine, written from what the game's scripts call: objects and
// components, the frame loop that the host drives (Engine.Frame), time, randomness and quitting.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        static Object Live(Object o) => o is null || o.destroyed ? null : o;
        public static bool operator ==(Object a, Object b) => ReferenceEquals(Live(a), Live(b));
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Live(o) is not null;

        /// <summary>
        /// Removal is immediate and applies only to a GameObject; a Component passed here is left
        /// as it is. This is unlike Unity, which also destroys components and defers both until the
        /// end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
            {
                foreach (GameObject child in go.children.ToArray())
                {
                    Destroy(child);
                }
                go.components.ForEach(c => c.destroyed = true);
                GameObject.all.Remove(go);
                go.destroyed = true;
            }
        }

        public static void DontDestroyOnLoad(Object target) => ((target as GameObject) ?? ((Component)target).gameObject).transform.root.gameObject.kept = true;

        public static T FindObjectOfType<T>() where T : Object => GameObject.ActiveComponents<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => GameObject.ActiveComponents<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            // Every yielded value waits exactly one frame, and nothing is returned. This is unlike
            // Unity, where StartCoroutine returns a Coroutine and yields such as WaitForSeconds
            // wait longer.
            if (routine.MoveNext())
            {
                Engine.coroutines.Add((this, routine));
            }
        }

        public void StopAllCoroutines() => Engine.coroutines.RemoveAll(c => ReferenceEquals(c.owner, this));
    }

    public class ScriptableObject : Object
    {
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Transform parent { get; private set; }
        public Transform root => parent == null ? this : parent.root;
        public void SetParent(Transform parent) => this.parent = parent;
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        internal IEnumerable<GameObject> children => all.Where(g => ReferenceEquals(g.transform.parent, transform));
        static IEnumerable<GameObject> active => all.Where(g => g.activeInHierarchy);
        internal static IEnumerable<T> ActiveComponents<T>() => active.SelectMany(g => g.components).OfType<T>();

        public void SetActive(bool value) => activeSelf = value;

        // Awake is called as soon as the component is added.
        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            // Awake runs here even when the object is inactive, unlike Unity, which waits until
            // the object becomes active.
            Engine.Call(component, "Awake");
            return component;
        }

        public T GetComponent<T>() where T : Component => components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() where T : Component => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>() where T : Component => GetComponent<T>() ?? children.Select(c => c.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);

        public static GameObject Find(string name) => active.FirstOrDefault(g => g.name == name);
        public static GameObject FindGameObjectWithTag(string tag) => active.FirstOrDefault(g => g.tag == tag);
        public static GameObject[] FindGameObjectsWithTag(string tag) => active.Where(g => g.tag == tag).ToArray();
    }

    // Stand-in only: the host runs the frames, each with the step it gives.
    public static class Engine
    {
        internal static readonly List<(MonoBehaviour owner, IEnumerator routine)> coroutines = new List<(MonoBehaviour, IEnumerator)>();

        public static void Frame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            MonoBehaviour[] behaviours = GameObject.ActiveComponents<MonoBehaviour>().ToArray();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started && b))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b && b.gameObject.activeInHierarchy))
            {
                Call(behaviour, "Update");
            }
            foreach (var coroutine in coroutines.ToArray())
            {
                if (!coroutine.owner || !coroutine.routine.MoveNext())
                {
                    coroutines.Remove(coroutine);
                }
            }
            Input.clicked = false;
        }

        internal static void Call(object target, string method) => target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Application
    {
        public static event Action quitting;

        // As Unity does on quitting, the preferences are written first.
        public static void Quit()
        {
            PlayerPrefs.Save();
            quitting?.Invoke();
        }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) => (int)Math.Floor(f);
    }

    public class SerializeField : Attribute
    {
    }

    public class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines = 1, int maxLines = 3)
        {
        }
    }

    public class CreateAssetMenuAttribute : Attribute
    {
    }
}
