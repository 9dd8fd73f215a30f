using System;
using System.IO;
using I2.Loc;
using UnityEngine;
using Valve.VR;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the program's own scenes as a new run of it would, and plays the user's part.
/// </summary>
static class Play
{
    public static UIManagerMenu Menu()
    {
        Engine.Reset();
        OpenVR.System = null;
        LocalizationManager.CurrentLanguage = "English";
        Scenes.LoadMenu();
        Engine.Frame();
        return UIManagerMenu.instance;
    }

    /// <summary>
    /// The menu, the user's choices in it, then the start button.
    /// </summary>
    public static UIManager Session(Action<UIManagerMenu> choose = null)
    {
        UIManagerMenu menu = Menu();
        choose?.Invoke(menu);
        Engine.Frame();
        Scenes.MenuStartButton.onClick.Invoke();
        Engine.Frame();
        return UIManager.instance;
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Frame();
        }
    }

    public static void Hold(KeyCode key, int frames = 1)
    {
        Input.SetKey(key, true);
        Frames(frames);
        Input.SetKey(key, false);
    }

    public static void Axis(string axis, float value, int frames)
    {
        Input.SetAxis(axis, value);
        Frames(frames);
        Input.SetAxis(axis, 0);
    }

    public static string Log(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }
}
