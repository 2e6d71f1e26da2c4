// Stand-in for the Unity engine (UnityEngine): only the members the project's scripts call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        /// <summary>
        /// Marks and detaches at once, unlike Unity, which defers the actual destruction until the
        /// end of the current frame.
        /// </summary>
        public static void Destroy(Object o)
        {
            o.destroyed = true;
            if (o is Component c)
            {
                c.gameObject.components.Remove(c);
                Frame.live.Remove(c as MonoBehaviour);
            }
            if (o is GameObject g)
            {
                g.transform.SetParent(null);
                foreach (var x in g.components.ToArray())
                    Destroy(x);
                foreach (var t in g.transform.children.ToArray())
                    Destroy(t.gameObject);
            }
        }

        /// <summary>
        /// Copies only the component types, as fresh defaults with no field values or children.
        /// Unity instead clones field values and the whole hierarchy.
        /// </summary>
        public static GameObject Instantiate(GameObject original)
        {
            var g = new GameObject(original.name + "(Clone)");
            foreach (var c in original.components)
                if (c is not Transform)
                    g.Add(c.GetType());
            return g;
        }
    }

    public class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)Add(typeof(Transform));
        }
        public Transform transform { get; }
        bool activeSelf = true;
        internal bool active => activeSelf && (transform.parent is null || transform.parent.gameObject.active);
        /// <summary>
        /// Only sets the flag, unlike Unity, where SetActive also calls OnEnable or OnDisable on
        /// the object's behaviours.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        internal Component Add(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour m)
                Frame.live.Add(m);
            return c;
        }

        public T AddComponent<T>() where T : Component, new() => (T)Add(typeof(T));
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !active)
                return default;
            var found = GetComponent<T>();
            foreach (var t in transform.children)
                if (found == null)
                    found = t.gameObject.GetComponentInChildren<T>(includeInactive);
            return found;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
    }

    public class Transform : Component
    {
        internal List<Transform> children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition { get; set; }

        public void SetParent(Transform p)
        {
            parent?.children.Remove(this);
            parent = p;
            p?.children.Add(this);
        }
    }

    public struct Vector3
    {
        public static Vector3 zero => new Vector3();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour {}

    public class Light : Behaviour {}

    public class Material : Object
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        public Material(string name) { this.name = name; }
        public void SetFloat(string p, float v) => floats[p] = v;
        public float GetFloat(string p) => floats.GetValueOrDefault(p);
    }

    public class SkinnedMeshRenderer : Component
    {
        public Material[] sharedMaterials = {};
    }

    public class Animator : Behaviour
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string p, bool v) => bools[p] = v;
        public bool GetBool(string p) => bools.GetValueOrDefault(p);
    }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial(string name) { this.name = name; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class ParticleSystem : Component
    {
        bool emitting = true;
        public float startSpeed;
        public EmissionModule emission => new EmissionModule { system = this };

        public struct EmissionModule
        {
            internal ParticleSystem system;
            public bool enabled { get => system.emitting; set => system.emitting = value; }
        }
    }

    public static class Debug
    {
        public static void Log(object m) => Console.WriteLine(m);
        public static void LogError(object m) => Console.Error.WriteLine(m);
        public static void LogWarning(object m) => Console.WriteLine(m);
    }

    public static class Time
    {
        /// <summary>
        /// A writable field advanced by Frame.Step, unlike Unity's read-only Time.time.
        /// </summary>
        public static float time;
    }

    public class SerializeField : Attribute {}

    public static class JsonUtility
    {
        static JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public static class Frame
    {
        internal static List<MonoBehaviour> live = new List<MonoBehaviour>();
        static Dictionary<Type, MethodInfo> updates = new Dictionary<Type, MethodInfo>();
        const BindingFlags Flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly;

        public static void Step(float deltaTime)
        {
            Time.time += deltaTime;
            foreach (var m in live.ToArray())
            {
                var type = m.GetType();
                if (!updates.TryGetValue(type, out var update))
                    for (var t = type; update == null && t != null; t = t.BaseType)
                        updates[type] = update = t.GetMethod("Update", Flags, Type.EmptyTypes);
                if (update != null && m && m.enabled && m.gameObject.active)
                    update.Invoke(m, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }
    }
}

namespace UnityEngine.UI { internal class Placeholder {} }
namespace UnityEngine.AI { internal class Placeholder {} }
