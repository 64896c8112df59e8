// Stand-in for the Unity engine: only what the project calls. Objects, GameObjects, components, transforms, math and small helpers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        // 살아 있는 GameObject, 만든 순서
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal bool destroyed;

        public virtual string name { get; set; }

        static bool Alive(Object o) => !ReferenceEquals(o, null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object other) => base.Equals(other);
        public override int GetHashCode() => base.GetHashCode();

        static GameObject Owner(Object obj) => obj as GameObject ?? ((Component)obj).gameObject;

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = Owner(original);
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            clone.transform.Attach(parent);
            foreach (var pair in map)
            {
                if (pair.Key is Component component && !(component is Transform))
                {
                    CopyFields(component, pair.Value, map);
                }
            }
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(source.name);
            clone.SetActive(source.activeSelf);
            map[source] = clone;
            foreach (Component component in source.components)
            {
                map[component] = component is Transform ? clone.transform : clone.AddComponent(component.GetType());
            }
            var from = (RectTransform)source.transform;
            var to = (RectTransform)clone.transform;
            to.localPosition = from.localPosition;
            to.sizeDelta = from.sizeDelta;
            foreach (Transform child in from.children)
            {
                CloneTree(child.gameObject, map).transform.Attach(to);
            }
            return clone;
        }

        static void CopyFields(Component source, Object clone, Dictionary<Object, Object> map)
        {
            for (Type type = source.GetType(); type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(Engine.Declared))
                {
                    if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
                    {
                        field.SetValue(clone, Repoint(field.GetValue(source), map));
                    }
                }
            }
        }

        static object Repoint(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o && map.TryGetValue(o, out Object clone)) return clone;
            if (value is Array array)
            {
                array = (Array)array.Clone();
                for (int i = 0; i < array.Length; i++) array.SetValue(Repoint(array.GetValue(i), map), i);
                return array;
            }
            return value;
        }

        public static void Destroy(Object obj)
        {
            // Destruction takes effect at once here, while Unity keeps the object usable until the
            // end of the current frame.
            obj.destroyed = true;
            if (obj is GameObject gameObject)
            {
                gameObject.transform.parent?.children.Remove(gameObject.transform);
                Kill(gameObject);
            }
            else if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
            }
        }

        static void Kill(GameObject gameObject)
        {
            gameObject.destroyed = true;
            objects.Remove(gameObject);
            foreach (Component component in gameObject.components) component.destroyed = true;
            foreach (Transform child in gameObject.transform.children) Kill(child.gameObject);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            Owner(target).transform.root.gameObject.kept = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            // Components on inactive GameObjects are returned too, while Unity's FindObjectOfType
            // skips inactive objects by default.
            return objects.SelectMany(o => o.components).OfType<T>().FirstOrDefault();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name)
        {
            this.name = name;
            objects.Add(this);
            // Every GameObject gets a RectTransform in this stub, while Unity gives a new
            // GameObject a plain Transform.
            transform = AddComponent<RectTransform>();
        }

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(System.Collections.IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }

        public Vector3 position
        {
            // World position is only the sum of parent offsets; the rotation and scale that Unity
            // applies do not exist here.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Transform parent { get; private set; }
        public Transform root => parent == null ? this : parent.root;

        // Unity처럼 월드 위치를 유지한다
        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            Attach(newParent);
            position = world;
        }

        internal void Attach(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }

        /// <summary>
        /// Likewise only a subtraction, with no rotation or scale as in Unity.
        /// </summary>
        public Vector3 InverseTransformPoint(Vector3 position) => position - this.position;

        public void SetAsLastSibling() => Attach(parent);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) => (this.x, this.y) = (x, y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

        public static Vector3 down => new Vector3(0, -1, 0);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
    }

    public struct Rect
    {
        public Rect(float x, float y, float width, float height) { }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

        public static Color white => new Color(1, 1, 1, 1);
        public static Color black => new Color(0, 0, 0, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1);

        public static bool operator ==(Color x, Color y) => x.r == y.r && x.g == y.g && x.b == y.b && x.a == y.a;
        public static bool operator !=(Color x, Color y) => !(x == y);
        public override bool Equals(object other) => other is Color c && this == c;
        public override int GetHashCode() => (r, g, b, a).GetHashCode();
    }

    public class Camera : Behaviour
    {
        public static Camera main { get; } = new Camera();

        /// <summary>
        /// Returns the point unchanged, while Unity maps screen pixels through the camera's
        /// projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
    }

    public class Animation : Behaviour
    {
        public void Play() { }
    }

    public class CanvasGroup : Component
    {
        public float alpha = 1;
    }

    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
        public static float Abs(float f) => Math.Abs(f);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static float value => (float)random.NextDouble();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
        /// <summary>
        /// value stays below 1, so maxInclusive is never returned, while Unity's float Range can
        /// return its maximum.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + value * (maxInclusive - minInclusive);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions plain = new JsonSerializerOptions { IncludeFields = true };
        static readonly JsonSerializerOptions pretty = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        public static string ToJson(object obj) => ToJson(obj, false);
        /// <summary>
        /// System.Text.Json writes public properties too and skips private [SerializeField] fields,
        /// while Unity's JsonUtility writes public and [SerializeField] fields but no properties.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint) => JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : plain);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, plain);
    }

    public static class Application
    {
        public static string persistentDataPath => Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config/unity3d/Lordetra/NoteTrainer");
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }
}
