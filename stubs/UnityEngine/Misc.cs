// Stand-in for the rest of the Unity engine that the scripts call: the game clock, input,
// resources, logging, quitting, and the parts that draw or sound, which here only hold what is set
// on them. Input.Hold, Resources.Register and Application.quitCalled are no Unity names: the host
// and the tests use them to hold keys, register the placeholder prefabs and see that Quit was called.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// Every frame is one fixed step, and the clock counts game seconds.
        /// </summary>
        public static float deltaTime { get { return 0.05f; } }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        internal static Dictionary<string, float> held = new Dictionary<string, float>();

        /// <summary>
        /// Holds a key, a button or an axis (by name) at value until it is held at 0.
        /// </summary>
        public static void Hold(string name, float value) { held[name] = value; }

        public static float GetAxis(string axisName) { float v; return held.TryGetValue(axisName, out v) ? v : 0; }
        public static bool GetButton(string buttonName) { return GetAxis(buttonName) != 0; }
        public static bool GetKey(KeyCode key) { return GetButton(key.ToString()); }
    }

    public static class Resources
    {
        internal static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

        /// <summary>
        /// Makes the object a prefab loadable under path: it and what is put under it stay out of
        /// the scene, and their components don't wake.
        /// </summary>
        public static GameObject Register(string path, GameObject prefab)
        {
            prefab.prefab = true;
            prefabs[path] = prefab;
            return prefab;
        }

        public static Object Load(string path) { GameObject g; return prefabs.TryGetValue(path, out g) ? g : null; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }

        /// <summary>
        /// Pauses the editor; there is no editor here.
        /// </summary>
        public static void Break() { }
    }

    public static class Application
    {
        public static bool quitCalled { get; internal set; }

        public static void Quit() { quitCalled = true; }
    }

    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class GUI
    {
        public static int depth { get; set; }
    }

    public class GUIText : Behaviour
    {
        public string text;
    }

    public class GUITexture : Behaviour
    {
        public Texture2D texture;
        public Color color;
        public Rect pixelInset;
    }

    public class Texture2D : Object
    {
        private Color[] pixels;
        private int width;

        public Texture2D(int width, int height) { this.width = width; pixels = new Color[width * height]; }

        public void SetPixel(int x, int y, Color color) { pixels[y * width + x] = color; }

        public void Apply() { }
    }

    public class Mesh : Object { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Material : Object { }

    public class Renderer : Component
    {
        public Material material;
    }

    public class Projector : Behaviour
    {
        public int ignoreLayers;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;

        public void Play() { }
    }
}
