// Stand-in for the Unity engine's sound, pictures, UI, log, application and analytics. There is no
// sound device, screen or analytics service: sources only track whether they play, the one
// front-facing camera gives blank frames, and logs and events go to the console.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public struct Color
    {
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public class Texture : Object
    {
        public int width;
        public int height;
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public void SetPixels(Color[] colors)
        {
            pixels = colors;
        }

        /// <summary>
        /// The body is empty here, unlike Unity, where Apply uploads the set pixels to the graphics
        /// card.
        /// </summary>
        public void Apply()
        {
        }
    }

    public struct WebCamDevice
    {
        public string name;
        public bool isFrontFacing;
    }

    public class WebCamTexture : Texture
    {
        /// <summary>
        /// This list is fixed to one front-facing camera, unlike Unity, which lists the device's
        /// real cameras.
        /// </summary>
        public static WebCamDevice[] devices => new[] { new WebCamDevice { name = "Front Camera", isFrontFacing = true } };

        public string deviceName;

        public bool isPlaying { get; private set; }

        public WebCamTexture()
        {
            width = 640;
            height = 480;
        }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        /// <summary>
        /// Every frame is an array of default colours here, unlike Unity, which returns the
        /// camera's current image.
        /// </summary>
        public Color[] GetPixels() => new Color[width * height];
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect };
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Application
    {
        /// <summary>Raised by Quit, for the host to end the program.</summary>
        public static event Action quitting;

        public static void Quit()
        {
            quitting?.Invoke();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Button : Behaviour
    {
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
        public Material material = new Material();
    }
}

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Debug.Log("analytics " + customEventName + ": " + string.Join(", ", eventData.Select(p => p.Key + " = " + p.Value)));
        }
    }
}
