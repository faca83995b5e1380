/*
 * Acts as the engine for one controller picked by the first command-line argument: Load builds
 * that controller's scene and runs its first frame, then Main reads lines from standard input
 * until input ends or the application quits. Play turns each line into one frame's touch, mouse or
 * key input, or into a direct method call through Press, and then runs one frame on the player
 * loop. Screen prints a text description of the scene after every line. Load has to come first,
 * because Press reads the shared game field. Input set by Play lasts one frame, because RunFrame
 * clears it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using DorveRa;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The start: does the engine's part for one controller. It builds the controller's scene, runs
/// frames of 0.05 s on the engine stand-in and turns typed lines into input, printing what the
/// screen shows after each line.
/// </summary>
public static class Program
{
    /// <summary>
    /// Every frame advances time by this much, so "wait 1" runs Math.Round(1 / 0.05) = 20 frames
    /// and "wait 0.01" runs none.
    /// </summary>
    public const float FrameLength = 0.05f;

    const string Usage = "lines: wait S | tap X Y | drag DX DY | click X Y | key NAME | press METHOD [ARG]";

    /// <summary>
    /// Set by Load and read by Press; it stays null until a known controller name is loaded.
    /// </summary>
    static MonoBehaviour game;
    /// <summary>
    /// Kept between lines: tap sets it and drag moves it by an offset, so a drag continues from the
    /// last tap or drag.
    /// </summary>
    static Vector2 finger;
    static bool quit;

    public static int Main(string[] args)
    {
        // Subscribed before Load, so a quit during the first frame also stops the read loop.
        Application.quitting += () => quit = true;
        // With no argument FirstOrDefault gives null, and Load returns null for any name but the
        // two controllers.
        if (Load(args.FirstOrDefault()) == null)
        {
            Console.WriteLine("usage: dotnet run --project example -- GameController|GameController2");
            return 1;
        }
        Console.Write(Screen());
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            // When input comes from a file or pipe, the line is echoed so that each command stands
            // above the screen it produced.
            if (Console.IsInputRedirected)
            {
                Console.WriteLine("> " + line);
            }
            // A line that is not understood runs no frame, but the screen is still printed.
            if (!Play(line))
            {
                Console.WriteLine(Usage);
            }
            Console.Write(Screen());
        }
        return 0;
    }

    /// <summary>Builds the named controller's scene and runs its first frame.</summary>
    public static MonoBehaviour Load(string controller)
    {
        game = controller == "GameController" ? Scenes.BuildGameController()
            : controller == "GameController2" ? Scenes.BuildGameController2() : null;
        if (game != null)
        {
            // The first frame runs Start on every behaviour, so the first printed screen already
            // shows what Start set up.
            PlayerLoop.RunFrame(FrameLength);
        }
        return game;
    }

    /// <summary>Plays one typed line; false when the line is not understood.</summary>
    public static bool Play(string line)
    {
        // An empty or blank line gives no words, so FirstOrDefault is null and the default case
        // rejects it.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float x = 0, y = 0;
        // True only for exactly three words whose last two both parse; otherwise x and y stay 0
        // and the point cases do not match.
        bool point = words.Length == 3 && Number(words[1], out x) && Number(words[2], out y);
        switch (words.FirstOrDefault())
        {
            // A failed guard falls through to the later cases and, in the end, to default, so
            // "wait abc" is rejected; wait returns before the single frame at the end.
            case "wait" when words.Length == 2 && Number(words[1], out float seconds):
                for (int i = 0; i < Math.Round(seconds / FrameLength); i++)
                {
                    PlayerLoop.RunFrame(FrameLength);
                }
                return true;
            case "tap" when point:
                finger = new Vector2(x, y);
                // One touch in the Began phase, seen by the frame run below and cleared when that
                // frame ends.
                Input.touches = new[] { new Touch { position = finger, phase = TouchPhase.Began } };
                break;
            case "drag" when point:
                finger = new Vector2(finger.x + x, finger.y + y);
                // The finger moves by the offset: after "tap 100 200", "drag 10 -5" gives position
                // 110 195 and deltaPosition 10 -5.
                Input.touches = new[] { new Touch { position = finger, deltaPosition = new Vector2(x, y), phase = TouchPhase.Moved } };
                break;
            case "click" when point:
                // The stub's Input.Clear resets neither the mouse position nor anything else here,
                // so the position stays, while the Fire1 press lasts this one frame.
                Input.mousePosition = new Vector3(x, y, 0);
                Input.buttonDown = "Fire1";
                break;
            // Enum.TryParse is case-sensitive here and also accepts numeric text.
            case "key" when words.Length == 2 && Enum.TryParse(words[1], out KeyCode key):
                Input.keyDown = key;
                break;
            // Press calls the method at once, before the frame below runs.
            case "press" when words.Length > 1 && Press(words[1], string.Join(' ', words.Skip(2))):
                break;
            default:
                return false;
        }
        PlayerLoop.RunFrame(FrameLength);
        return true;
    }

    /// <summary>Calls a public method of the controller, as a button's On Click does.</summary>
    static bool Press(string method, string argument)
    {
        // DeclaredOnly limits the search to methods of the controller's own class, so inherited
        // members such as StartCoroutine cannot be called.
        MethodInfo target = game.GetType().GetMethod(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
        ParameterInfo[] parameters = target?.GetParameters() ?? new ParameterInfo[0];
        bool takesInt = parameters.Length == 1 && parameters[0].ParameterType == typeof(int);
        // The argument count must match: no text for a method with no parameter, and some text for
        // a method with one. An int parameter also needs text that parses as an integer; any other
        // single parameter is given the text as is.
        if (target == null || parameters.Length != (argument == "" ? 0 : 1) || (takesInt && !int.TryParse(argument, out _)))
        {
            return false;
        }
        target.Invoke(game, parameters.Length == 0 ? null : new object[] { takesInt ? int.Parse(argument) : argument });
        return true;
    }

    static bool Number(string word, out float value)
    {
        // With the invariant culture, "0.5" parses the same whatever the machine's locale, and
        // NumberStyles.Float allows a sign and an exponent.
        return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    /// <summary>What the screen shows: texts, panels and parts, baddies where a tap hits them, sounds, pictures.</summary>
    public static string Screen()
    {
        // Only enabled Text components on active objects are listed, each as "name: text".
        List<string> lines = Object.FindObjectsOfType<Text>().Where(t => t.enabled).Select(t => t.name + ": " + t.text).ToList();
        // Parts recorded by Scenes.shown appear only while they and every parent are active.
        lines.Add("shown: " + string.Join(", ", Scenes.shown.Where(p => p.activeInHierarchy).Select(p => p.name)));
        // Positions are screen pixels, the same kind of numbers that tap and click take.
        lines.AddRange(Object.FindObjectsOfType<Baddie>().Select(b => b.tag + " at " + At(b.transform)));
        lines.AddRange(Object.FindObjectsOfType<Baddie2>().Select(b => b.type + " at " + At(b.transform)));
        // A MiniMap exists only in GameController2's scene, so the other scene prints no view
        // line.
        foreach (MiniMap miniMap in Object.FindObjectsOfType<MiniMap>())
        {
            Vector3 view = Camera.main.transform.eulerAngles;
            // Angles are rounded to whole degrees and formatted with the invariant culture.
            lines.Add(string.Create(CultureInfo.InvariantCulture, $"view: pitch {view.x:0} yaw {view.y:0}; radar yaw {miniMap.radarCam.transform.eulerAngles.y:0}"));
        }
        lines.Add("playing: " + string.Join(", ", Object.FindObjectsOfType<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name)));
        // Only images that have been given a sprite are listed, with the sprite's size.
        lines.AddRange(Object.FindObjectsOfType<Image>().Where(i => i.sprite != null).Select(i => i.name + ": a snapshot of " + i.sprite.rect.width + " x " + i.sprite.rect.height));
        return string.Join(Environment.NewLine, lines) + Environment.NewLine;
    }

    /// <summary>Where a tap hits the part on the screen.</summary>
    public static Vector3 ScreenPoint(Transform part)
    {
        // x and y are pixels from the bottom left of the main camera's 800 x 600 screen, and z is
        // the depth in front of it.
        return Camera.main.WorldToScreenPoint(part.position);
    }

    static string At(Transform part)
    {
        Vector3 point = ScreenPoint(part);
        return string.Create(CultureInfo.InvariantCulture, $"{point.x:0} {point.y:0}");
    }
}
