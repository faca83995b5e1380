// Stand-in for the Unity engine's camera, ray casts, input, time and random numbers. The camera is
// a plain perspective projection, the only colliders are spheres, and the host sets the input for
// one frame.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        /// <summary>
        /// These are fixed, settable fields here, unlike Unity, where pixelWidth and pixelHeight
        /// are read-only and come from the screen.
        /// </summary>
        public int pixelWidth = 800;
        public int pixelHeight = 600;

        /// <summary>The active camera tagged MainCamera.</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.tag == "MainCamera");

        float HalfHeight => (float)Math.Tan(fieldOfView * Math.PI / 360);

        float HalfWidth => HalfHeight * pixelWidth / pixelHeight;

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 look = new Vector3((2 * position.x / pixelWidth - 1) * HalfWidth, (2 * position.y / pixelHeight - 1) * HalfHeight, 1);
            return new Ray(transform.position, transform.rotation * look);
        }

        /// <summary>Pixels from the bottom left, and the depth in front of the camera as z.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((local.x / local.z / HalfWidth + 1) * pixelWidth / 2, (local.y / local.z / HalfHeight + 1) * pixelHeight / 2, local.z);
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction * (1 / direction.magnitude);
        }
    }

    public struct RaycastHit
    {
        public Transform transform;
    }

    public class SphereCollider : Component
    {
        public float radius = 0.5f;
    }

    public static class Physics
    {
        /// <summary>Finds the nearest active sphere in play that the ray enters.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (SphereCollider sphere in Object.FindObjectsOfType<SphereCollider>())
            {
                Vector3 toCentre = sphere.transform.position - ray.origin;
                float along = Vector3.Dot(toCentre, ray.direction);
                float missSquared = Vector3.Dot(toCentre, toCentre) - along * along;
                float entry = along - (float)Math.Sqrt(Math.Max(0, sphere.radius * sphere.radius - missSquared));
                if (along > 0 && missSquared <= sphere.radius * sphere.radius && entry < nearest)
                {
                    nearest = entry;
                    hitInfo.transform = sphere.transform;
                }
            }
            return hitInfo.transform != null;
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    /// <summary>
    /// Only None and Escape exist here, unlike Unity's full list of keys.
    /// </summary>
    public enum KeyCode
    {
        None,
        Escape
    }

    /// <summary>The host sets the touches, button, key and mouse for one frame.</summary>
    public static class Input
    {
        /// <summary>
        /// These are settable fields here and are cleared at every frame's end, unlike Unity, where
        /// the engine reports real input.
        /// </summary>
        public static Touch[] touches = new Touch[0];
        public static string buttonDown;
        public static KeyCode keyDown;
        public static Vector3 mousePosition;

        public static int touchCount => touches.Length;

        public static Touch GetTouch(int index) => touches[index];

        public static bool GetButtonDown(string buttonName) => buttonDown == buttonName;

        public static bool GetKeyDown(KeyCode key) => keyDown == key;

        internal static void Clear()
        {
            touches = new Touch[0];
            buttonDown = null;
            keyDown = KeyCode.None;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        /// <summary>The maximum is excluded.</summary>
        public static int Range(int min, int max) => generator.Next(min, max);

        /// <summary>
        /// The maximum is never returned here, unlike Unity, whose float Range includes it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
    }
}
