using System;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Plays typed lines through the example, as a user does, and reads its screen.</summary>
static class Play
{
    public static T Load<T>() where T : MonoBehaviour
    {
        UnityEngine.Random.InitState(1);
        return (T)Program.Load(typeof(T).Name);
    }

    public static void Line(string line)
    {
        Assert.True(Program.Play(line));
    }

    public static void Wait(double seconds)
    {
        Line(FormattableString.Invariant($"wait {seconds}"));
    }

    /// <summary>Taps, or clicks, the part where the screen shows it.</summary>
    public static void Tap(Component part, string verb = "tap")
    {
        Vector3 point = Program.ScreenPoint(part.transform);
        Line(FormattableString.Invariant($"{verb} {point.x} {point.y}"));
    }

    public static T[] All<T>() where T : Component
    {
        return UnityEngine.Object.FindObjectsOfType<T>();
    }

    /// <summary>The screen's line that starts with the label, after the label.</summary>
    public static string Screen(string label)
    {
        return Program.Screen().Split(Environment.NewLine).Single(l => l.StartsWith(label + ": ")).Substring(label.Length + 2);
    }

    /// <summary>Counts Application.Quit calls while the action runs.</summary>
    public static int Quits(Action action)
    {
        int quits = 0;
        Action quit = () => quits++;
        Application.quitting += quit;
        action();
        Application.quitting -= quit;
        return quits;
    }
}
