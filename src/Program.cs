/*
 * A console host for the scenes: a background thread queues console keys, and until
 * Application.quitRequested is set the main loop drains that queue, feeds the keys through Input
 * for one Engine.Frame, prints Scenes.Status every 60 frames and sleeps to hold about 60 frames a
 * second. The queue is the only state the two threads share.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

/// <summary>
/// The start: loads the menu, then runs about 60 frames a second until the application quits,
/// with console keys as the keyboard and one status line a second.
/// </summary>
public static class Program
{
    static readonly ConcurrentQueue<(ConsoleKey key, char keyChar)> keys = new ConcurrentQueue<(ConsoleKey, char)>();

    public static void Main(string[] args)
    {
        new Thread(ReadKeys) { IsBackground = true }.Start();
        Scenes.LoadMenu();

        Stopwatch clock = Stopwatch.StartNew();
        long frames = 0;
        while (!Application.quitRequested)
        {
            List<KeyCode> pressed = new List<KeyCode>();
            while (keys.TryDequeue(out var key))
            {
                // Enter never reaches Input: it clicks the menu's start button between frames, and
                // does nothing once that button no longer tests true.
                if (key.key == ConsoleKey.Enter)
                {
                    if (Scenes.MenuStartButton)
                    {
                        Scenes.MenuStartButton.onClick.Invoke();
                    }
                }
                else
                {
                    pressed.Add(ToKeyCode(key.key, key.keyChar));
                }
            }
            // Pressed before the frame and released after it, each key is both down and held for
            // exactly that one frame.
            pressed.ForEach(k => Input.SetKey(k, true));
            Engine.Frame();
            pressed.ForEach(k => Input.SetKey(k, false));

            if (++frames % 60 == 0)
            {
                Console.WriteLine(Scenes.Status());
            }
            // Frame n is due at n x 1000 / 60 ms, so frame 120 is due at 2000 ms; at 1950 ms
            // elapsed it sleeps 50, and when behind it runs the next frame at once.
            long wait = frames * 1000 / 60 - clock.ElapsedMilliseconds;
            if (wait > 0)
            {
                Thread.Sleep((int)wait);
            }
        }
    }

    /// <summary>
    /// Keys from the terminal, or characters when the input is redirected.
    /// </summary>
    static void ReadKeys()
    {
        if (!Console.IsInputRedirected)
        {
            while (true)
            {
                ConsoleKeyInfo info = Console.ReadKey(true);
                keys.Enqueue((info.Key, info.KeyChar));
            }
        }
        int c;
        while ((c = Console.In.Read()) >= 0)
        {
            // Redirected input has no key codes: line breaks become Enter, code 27 Escape,
            // anything else NoName, which ToKeyCode then maps by its character.
            keys.Enqueue((c == '\n' || c == '\r' ? ConsoleKey.Enter : c == 27 ? ConsoleKey.Escape : ConsoleKey.NoName, (char)c));
        }
    }

    static KeyCode ToKeyCode(ConsoleKey key, char keyChar)
    {
        switch (key)
        {
            case ConsoleKey.Escape: return KeyCode.Escape;
            case ConsoleKey.LeftArrow: return KeyCode.LeftArrow;
            case ConsoleKey.RightArrow: return KeyCode.RightArrow;
            case ConsoleKey.UpArrow: return KeyCode.UpArrow;
            case ConsoleKey.DownArrow: return KeyCode.DownArrow;
        }
        switch (char.ToLowerInvariant(keyChar))
        {
            case ' ': return KeyCode.Space;
            case 'c': return KeyCode.C;
            case 'i': return KeyCode.I;
            case '+': return KeyCode.KeypadPlus;
            case '-': return KeyCode.KeypadMinus;
        }
        // Digits rely on Keypad1 to Keypad9 being consecutive: '4' gives Keypad1 + 3, that is
        // Keypad4; '0' and unmapped keys give None, which is still pressed.
        return keyChar >= '1' && keyChar <= '9' ? KeyCode.Keypad1 + (keyChar - '1') : KeyCode.None;
    }
}
