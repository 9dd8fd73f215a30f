/*
 * Launches the built program with dotnet and talks to it through standard input and output. Run
 * starts the process and queues each printed line from the output-reading thread, and Until takes
 * lines from that queue against a deadline. The tests read the printed menu and session status
 * lines and type keys to check three flows: the autostart flags, a key press that cancels the
 * autostart, and the plain Enter and Space path.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using Xunit;

/// <summary>
/// Runs the built program as a process: its arguments are read from its own command line.
/// </summary>
public sealed class Run : IDisposable
{
    /// <summary>
    /// Thread-safe hand-off between the output callback and the test thread.
    /// </summary>
    readonly BlockingCollection<string> lines = new BlockingCollection<string>();
    public readonly Process Process;

    public Run(string arguments)
    {
        // Quoting keeps an assembly path with spaces as one argument.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", "\"" + typeof(Scenes).Assembly.Location + "\" " + arguments)
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        };
        Process = Process.Start(start);
        Process.OutputDataReceived += (sender, e) =>
        {
            // A null Data marks the end of output, not a line.
            if (e.Data != null)
            {
                lines.Add(e.Data);
            }
        };
        Process.BeginOutputReadLine();
    }

    /// <summary>
    /// The lines printed until one holds the text, or until the time is up.
    /// </summary>
    public string[] Until(string text, double seconds = 10)
    {
        Stopwatch clock = Stopwatch.StartNew();
        var read = new System.Collections.Generic.List<string>();
        // The wait is recomputed each time so the total stays within the given seconds; Math.Max
        // stops the timeout going negative. The matching line, when found, is the last one
        // returned.
        while (lines.TryTake(out string line, TimeSpan.FromSeconds(Math.Max(0, seconds - clock.Elapsed.TotalSeconds))))
        {
            read.Add(line);
            if (line.Contains(text))
            {
                break;
            }
        }
        return read.ToArray();
    }

    public void Type(string keys)
    {
        Process.StandardInput.Write(keys);
        Process.StandardInput.Flush();
    }

    public void Dispose()
    {
        if (!Process.HasExited)
        {
            Process.Kill();
        }
    }
}

public class StartTests
{
    [Fact]
    public void StartsFromTheCommandLineThroughMenuAndSessionToPlay()
    {
        using Run run = new Run("--gpv3 --autostart 2000");
        // Autostart first fires at 0.1 s on the menu, then at 2 s in the session, after a
        // countdown showing 1 while paused.
        Assert.Contains("[AutoStart/Menu] Autostart triggered after 0.1s", run.Until("Autostart triggered after 0.1s").Last());
        string[] countdown = run.Until("Autostart triggered after 2s");
        Assert.Contains("Autostart triggered after 2s", countdown.Last());
        Assert.Contains(countdown, line => line.StartsWith("session: CoordTeteOeil shape 0 playing False") && line.Contains("countdown <size=200>1</size>"));
        // The trailing space keeps this from matching a longer number such as 20.
        string[] playing = run.Until("timer 2 ");
        Assert.Contains("playing True", playing.Last());

        // Escape ends the process within 5 seconds.
        run.Type("\u001b");
        Assert.True(run.Process.WaitForExit(5000));
    }

    [Fact]
    public void AUsersClickBeforeTheDelaySkipsTheAutostart()
    {
        using Run run = new Run("--gpv3 --autostart 3000");
        run.Until("session:");
        // Space, typed before the 3-second delay, starts play; the 4-second wait outlasts the
        // delay, and no autostart line appears.
        run.Type(" ");
        string[] rest = run.Until("Autostart triggered", 4);
        Assert.Contains(rest, line => line.Contains("playing True"));
        Assert.DoesNotContain(rest, line => line.Contains("Autostart triggered"));
    }

    [Fact]
    public void WithoutFlagsEnterOpensTheSessionAndSpacePlays()
    {
        using Run run = new Run("");
        // Without flags the menu line comes first, Enter opens a paused session, and Space toggles
        // play.
        Assert.StartsWith("menu: CoordTeteOeil shape 0", run.Until("menu:").Last());
        run.Type("\n");
        Assert.Contains("playing False", run.Until("session:").Last());
        run.Type(" ");
        Assert.Contains("playing True", run.Until("playing True").Last());
        run.Type(" ");
        Assert.Contains("playing False", run.Until("playing False").Last());
    }
}
