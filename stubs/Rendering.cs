// Stand-in for the Unity engine (not Unity itself): Screen, Camera, Sprite, SpriteRenderer, Animator and Gizmos.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Width and height stay at 1920 by 1080 unless the host sets them. Unity reports the real
    /// window size and has no setters for them.
    /// </summary>
    public static class Screen
    {
        // Settable by the host (stand-in).
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
    }

    // Orthographic only: world = camera xy + (screen - half screen) * (2 * orthographicSize / Screen.height).
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;

        // First enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Component c in EngineLoop.components)
                    if (c is Camera cam && !cam.destroyed && cam.enabled && cam.gameObject.activeInHierarchy && cam.CompareTag("MainCamera"))
                        return cam;
                return null;
            }
        }

        float UnitsPerPixel => 2f * orthographicSize / Screen.height;

        /// <summary>
        /// The camera is always treated as orthographic here and its rotation is ignored, whatever
        /// orthographic says; Unity projects through the perspective frustum when orthographic is
        /// false.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float k = UnitsPerPixel;
            return new Vector3(cam.x + (position.x - Screen.width / 2f) * k, cam.y + (position.y - Screen.height / 2f) * k, cam.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 cam = transform.position;
            float k = UnitsPerPixel;
            return new Vector3((position.x - cam.x) / k + Screen.width / 2f, (position.y - cam.y) / k + Screen.height / 2f, position.z - cam.z);
        }
    }

    public class Sprite : Object
    {
        // Stand-in constructor.
        public Sprite(string name) { this.name = name; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite { get; set; }
        public bool flipX { get; set; }
        public Color color { get; set; } = Color.white;
        public bool enabled { get; set; } = true;
    }

    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    // Keeps parameters as plain state; no clips are played.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        string lastTrigger;

        public AnimatorUpdateMode updateMode { get; set; }

        public void SetTrigger(string name) => lastTrigger = name;
        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetInteger(string name, int value) => ints[name] = value;
    }

    // Drawing is a no-op here.
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
