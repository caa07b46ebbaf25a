// Stand-in for the Unity engine (UnityEngine), not the engine itself: only the members this project
// calls, plus Engine.Step, the frame step that the host calls to drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute { }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 LerpUnclamped(Vector3 a, Vector3 b, float t) => new(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    // Holds Euler angles only: the project sets rotations and never composes them.
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion identity => default;
        public static Quaternion Euler(Vector3 euler) => new() { eulerAngles = euler };
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new(1f, 1f, 1f);
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    public static class Mathf
    {
        public static int Abs(int value) => Math.Abs(value);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public class Object
    {
        private static int lastInstanceID;
        private static readonly Dictionary<int, Object> liveObjects = new();
        private readonly int instanceID;
        private bool destroyed;

        public Object()
        {
            instanceID = ++lastInstanceID;
            liveObjects[instanceID] = this;
        }

        public string name { get; set; }
        public int GetInstanceID() => instanceID;
        internal static Object FindByInstanceID(int id) => liveObjects.GetValueOrDefault(id);

        public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;
        public static bool operator ==(Object a, Object b) => !a || !b ? !a && !b : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object obj && this == obj;
        public override int GetHashCode() => instanceID;
        public override string ToString() => name;

        internal virtual void MarkDestroyed()
        {
            destroyed = true;
            liveObjects.Remove(instanceID);
        }

        /// <summary>
        /// Marks the object destroyed at once, so it tests false straight away; Unity waits until
        /// the end of the frame.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                gameObject.transform.SetParent(null);
            }
            obj?.MarkDestroyed();
        }

        /// <summary>
        /// Does nothing, as there are no scenes to unload here; Unity moves the object into a scene
        /// kept across loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }

        // Clones the object's GameObject with its children and components; references inside the clone point at the copies.
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var copies = new Dictionary<Object, Object>();
            var root = (original as Component)?.gameObject ?? (GameObject)(Object)original;
            var clone = root.CloneInto(copies, null);
            foreach (var (source, copy) in copies)
            {
                foreach (var field in SerializedFields(source.GetType()))
                {
                    var value = field.GetValue(source);
                    field.SetValue(copy, value is Object obj && copies.TryGetValue(obj, out var mapped) ? mapped : value);
                }
            }
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            foreach (var copy in copies.Values.OfType<MonoBehaviour>())
            {
                // Awake runs on every copied behaviour, even under an inactive object; Unity calls
                // it only for active ones.
                copy.RunMessage("Awake");
            }
            return (T)copies[original];
        }

        // The fields Unity serializes: public or [SerializeField], not readonly.
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsInitOnly)
                    {
                        yield return field;
                    }
                }
            }
        }
    }

    public sealed class GameObject : Object
    {
        private readonly List<Component> components = new();

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = Attach(new Transform());
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (!transform.parent || transform.parent.gameObject.activeInHierarchy);

        /// <summary>
        /// Only flips the flag: no OnEnable or OnDisable runs, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            // Awake runs at once even on an inactive object, and OnEnable is never called; Unity
            // defers Awake for inactive objects and calls OnEnable on active ones.
            var component = Attach(new T());
            (component as MonoBehaviour)?.RunMessage("Awake");
            return component;
        }

        public T GetComponent<T>() => components.Where(c => c).OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>() => ComponentsInChildren().Where(c => c).OfType<T>().FirstOrDefault();

        private IEnumerable<Component> ComponentsInChildren() =>
            components.Concat(transform.children.SelectMany(child => child.gameObject.ComponentsInChildren()));

        private T Attach<T>(T component) where T : Component
        {
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.behaviours.Add(behaviour);
            }
            return component;
        }

        internal GameObject CloneInto(Dictionary<Object, Object> copies, Transform parent)
        {
            var clone = new GameObject(name + (parent ? "" : "(Clone)")) { activeSelf = activeSelf };
            clone.transform.SetParent(parent, false);
            copies[this] = clone;
            copies[transform] = clone.transform;
            foreach (var component in components.Skip(1))
            {
                copies[component] = clone.Attach((Component)Activator.CreateInstance(component.GetType()));
            }
            foreach (var child in transform.children)
            {
                child.gameObject.CloneInto(copies, clone.transform);
            }
            return clone;
        }

        internal override void MarkDestroyed()
        {
            base.MarkDestroyed();
            components.ForEach(c => c.MarkDestroyed());
            transform.children.ForEach(child => child.gameObject.MarkDestroyed());
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    // Positions compose by translation only: the project's hierarchy is not rotated or scaled into.
    public sealed class Transform : Component
    {
        public Vector3 localPosition;
        public Vector3 localScale = new(1f, 1f, 1f);
        public Quaternion rotation;
        internal readonly List<Transform> children = new();

        public Transform parent { get; private set; }

        public Vector3 position
        {
            get => parent ? parent.position + localPosition : localPosition;
            set => localPosition = parent ? value - parent.position : value;
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var worldPosition = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
            }
        }
    }

    public class MonoBehaviour : Component
    {
        private readonly List<Coroutine> coroutines = new();
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(routine);
            if (coroutine.Step())
            {
                coroutines.Add(coroutine);
            }
            return coroutine;
        }

        internal void RunMessage(string methodName) =>
            GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(this, null);

        internal void StepCoroutines()
        {
            foreach (var coroutine in coroutines.ToArray())
            {
                // Coroutines go on while the object is inactive; Unity stops a behaviour's
                // coroutines when its GameObject is deactivated.
                if (this && !coroutine.Step())
                {
                    coroutines.Remove(coroutine);
                }
            }
        }
    }

    public class YieldInstruction { }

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
        private readonly IEnumerator routine;
        private float resumeTime;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
        }

        // Runs the routine on to its next yield when it is due; false once it has ended.
        internal bool Step()
        {
            if (Time.time < resumeTime)
            {
                return true;
            }
            if (!routine.MoveNext())
            {
                return false;
            }
            resumeTime = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : Time.time + Time.deltaTime / 2;
            return true;
        }
    }

    public static class Engine
    {
        internal static readonly List<MonoBehaviour> behaviours = new();

        // One frame: time moves on, new behaviours Start, every behaviour Updates, coroutines and tweens go on.
        public static void Step(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            behaviours.RemoveAll(b => !b);
            foreach (var behaviour in behaviours.ToArray().Where(b => b && b.gameObject.activeInHierarchy))
            {
                // Start runs just before this behaviour's own first Update, so other behaviours
                // may already have updated this frame; Unity runs all pending Starts before any
                // Update.
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.RunMessage("Start");
                }
                behaviour.RunMessage("Update");
            }
            foreach (var behaviour in behaviours.ToArray())
            {
                behaviour.StepCoroutines();
            }
            DG.Tweening.DOTween.Step(deltaTime);
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only constructs the object, with no Awake or OnEnable; Unity's CreateInstance calls
        /// both.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public sealed class Sprite : Object { }

    public sealed class Material : Object { }

    public sealed class AudioClip : Object
    {
        public float length { get; set; }
    }

    public sealed class Canvas : Component
    {
        public int sortingOrder;
    }

    public sealed class CanvasGroup : Component
    {
        public float alpha = 1f;
    }

    // A device's stand-in: it says which clip it plays.
    public sealed class AudioSource : Component
    {
        public AudioClip clip;
        public float volume = 1f;
        private float endTime = -1f;

        public bool isPlaying => Time.time < endTime;

        public void Play()
        {
            endTime = Time.time + (clip ? clip.length : 0f);
            Console.Error.WriteLine($"[audio] {gameObject.name} plays {clip?.name} at volume {volume}");
        }
    }

    // A renderer's stand-in: it says which effect it plays.
    public sealed class ParticleSystem : Component
    {
        public void Play() => Console.Error.WriteLine($"[particles] {gameObject.name} plays");
    }

    // Hands on to System.Text.Json; engine objects are written as their instance ID and read back as the same object.
    public static class JsonUtility
    {
        /// <summary>
        /// Enums are written by name and read by name or number; Unity's JsonUtility writes and
        /// reads them as numbers.
        /// </summary>
        private static readonly JsonSerializerOptions options = new()
        {
            Converters = { new JsonStringEnumConverter(), new ObjectReferenceConverter() },
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UseSerializedFields } },
        };

        public static string ToJson(object obj)
        {
            var json = new JsonObject();
            foreach (var field in Object.SerializedFields(obj.GetType()))
            {
                json[field.Name] = JsonSerializer.SerializeToNode(field.GetValue(obj), field.FieldType, options);
            }
            return json.ToJsonString();
        }

        /// <summary>
        /// Works for any type with a parameterless constructor; Unity refuses MonoBehaviour and
        /// ScriptableObject types here and wants FromJsonOverwrite.
        /// </summary>
        public static T FromJson<T>(string json)
        {
            var obj = Activator.CreateInstance<T>();
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            var values = JsonNode.Parse(json).AsObject();
            foreach (var field in Object.SerializedFields(objectToOverwrite.GetType()))
            {
                if (values.TryGetPropertyValue(field.Name, out var value))
                {
                    field.SetValue(objectToOverwrite, value.Deserialize(field.FieldType, options));
                }
            }
        }

        /// <summary>
        /// Nested classes are read whether or not they carry [Serializable], which Unity requires.
        /// </summary>
        private static void UseSerializedFields(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object)
            {
                return;
            }
            info.Properties.Clear();
            foreach (var field in Object.SerializedFields(info.Type))
            {
                var property = info.CreateJsonPropertyInfo(field.FieldType, field.Name);
                property.Get = field.GetValue;
                property.Set = field.SetValue;
                info.Properties.Add(property);
            }
        }

        private sealed class ObjectReferenceConverter : JsonConverter<Object>
        {
            public override bool CanConvert(Type type) => typeof(Object).IsAssignableFrom(type);

            public override Object Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options) =>
                Object.FindByInstanceID(JsonSerializer.Deserialize<JsonObject>(ref reader)["instanceID"].GetValue<int>());

            public override void Write(Utf8JsonWriter writer, Object value, JsonSerializerOptions options) =>
                JsonSerializer.Serialize(writer, new JsonObject { ["instanceID"] = value.GetInstanceID() });
        }
    }
}
