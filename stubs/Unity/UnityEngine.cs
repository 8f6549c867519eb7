// Plain stand-in for the Unity engine (UnityEngine), a host these machines lack: only the members that src/ and the
// start call, and what the start's `show` reads. It draws nothing: objects, Screen and Animator keep what they are given.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<RectTransform>();
        }

        public bool activeSelf { get; private set; } = true;
        public Transform transform { get; }

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public Component GetComponent(Type type) => components.Find(type.IsInstanceOfType);

        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
    }

    public class Transform : Component
    {
        public Vector3 localPosition { get; set; }
    }

    public class RectTransform : Transform { }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        // As the engine's serializer does, a script's public string fields start as "" rather than null.
        public MonoBehaviour()
        {
            foreach (FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                if (field.FieldType == typeof(string) && field.GetValue(this) == null)
                    field.SetValue(this, "");
        }

        public static void print(object message) => Console.WriteLine(message);
    }

    // Async handlers set flags from other threads.
    public class Animator : Behaviour
    {
        readonly ConcurrentDictionary<string, bool> flags = new();

        public void SetBool(string name, bool value) => flags[name] = value;

        public bool GetBool(string name) => flags.GetValueOrDefault(name);
    }

    public class Sprite : Object { }

    public class HideInInspector : Attribute { }

    public record struct Vector3(float x, float y, float z)
    {
        public Vector3(float x, float y) : this(x, y, 0f) { }
    }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color white => new(1f, 1f, 1f, 1f);
    }

    public static class Application
    {
        // Set by the start, as the engine sets them on load.
        public static string dataPath { get; set; }
        public static string version { get; set; }

        public static void Quit() => Environment.Exit(0);
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; private set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    // Public fields, enums as numbers, as the engine's serializer writes them.
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions fields = new() { IncludeFields = true };

        public static string ToJson(object obj, bool prettyPrint) =>
            JsonSerializer.Serialize(obj, obj.GetType(), new JsonSerializerOptions(fields) { WriteIndented = prettyPrint });

        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, fields);
    }
}
