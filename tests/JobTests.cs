using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

public class JobTests
{
    // Runs the start in a process of its own, so the plug-in's static state starts fresh, and
    // returns what it printed.
    private static string Run(string commands, string uiTree = null)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "example.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        if (uiTree != null) start.Environment["JANUS_UI_TREE"] = uiTree;
        using (Process p = Process.Start(start))
        {
            p.StandardInput.Write(commands.Replace(";", "\n"));
            p.StandardInput.Close();
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
            return output;
        }
    }

    private static int Count(string output, string text) { return Regex.Matches(output, Regex.Escape(text)).Count; }

    [Fact]
    public void PadsWorkWhileUnfocused()
    {
        // The new settings are in place when focus goes, so the pads are turned off until the
        // plug-in sets IgnoreFocus again and turns them back on.
        string output = Run("host;reset;focus off;wait 0.1;view 2;wait 0.1");
        Assert.Equal(2, Count(output, "[Janus] Input System: backgroundBehavior = IgnoreFocus"));
        Assert.Contains("[Janus] View pressed: inviting the other players", output);
        Assert.Contains("[Game] the invite overlay opened for an invite", output);
    }

    [Fact]
    public void SplashIsLeftOnTheFirstFrame()
    {
        string output = Run("wait 0.02");
        Assert.Contains("[Game] the main menu shows", output);
        Assert.Contains("[Janus] skipped the FEELING LUCKY? start screen", output);
    }

    [Fact]
    public void ViewInvitesOnlyWhereThereIsALobby()
    {
        string output = Run("wait 0.1;view 1;wait 0.1;host;view 2;wait 0.1");
        Assert.Contains("[Janus] View pressed: no LobbyManager to invite from", output);
        Assert.Equal(1, Count(output, "[Game] the invite overlay opened for an invite"));
    }
}
