/*
 * Each test runs the example start as its own process, writes a script of commands separated by
 * semicolons to its standard input, and then checks the printed log lines. Run gives back the
 * whole output and fails the test if the process exits with a nonzero code. Count gives the number
 * of literal matches, for assertions that need a fixed count. The optional second argument of Run
 * sets JANUS_UI_TREE for that one process.
 */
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
        // The variable is set only when a value is given.
        if (uiTree != null) start.Environment["JANUS_UI_TREE"] = uiTree;
        using (Process p = Process.Start(start))
        {
            // Each semicolon becomes a new line, so "host;wait 1" is read as two commands.
            p.StandardInput.Write(commands.Replace(";", "\n"));
            // Closing input makes ReadLine in the start return null, which ends its loop so the
            // process can exit. Without this, ReadToEnd would wait forever.
            p.StandardInput.Close();
            // Output is read to the end before WaitForExit, so a full pipe cannot block the child.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            Assert.Equal(0, p.ExitCode);
            return output;
        }
    }

    /// <summary>
    /// Escaping makes brackets and question marks in log text match as themselves.
    /// </summary>
    private static int Count(string output, string text) { return Regex.Matches(output, Regex.Escape(text)).Count; }

    [Fact]
    public void PadsWorkWhileUnfocused()
    {
        // The new settings are in place when focus goes, so the pads are turned off until the
        // plug-in sets IgnoreFocus again and turns them back on.
        string output = Run("host;reset;focus off;wait 0.1;view 2;wait 0.1");
        // The test expects two such lines, because IgnoreFocus is set again after reset puts fresh
        // settings in place.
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
        // The first view comes before any lobby exists. Only the press after host opens the
        // overlay.
        string output = Run("wait 0.1;view 1;wait 0.1;host;view 2;wait 0.1");
        Assert.Contains("[Janus] View pressed: no LobbyManager to invite from", output);
        Assert.Equal(1, Count(output, "[Game] the invite overlay opened for an invite"));
    }

    [Fact]
    public void InviteButtonIsAddedAboveHostGame()
    {
        // The wait plays frames, which gives the plug-in a chance to add the button before show
        // lists the menu.
        string output = Run("host;wait 1;show;click INVITE FRIENDS");
        // Larger than HOST GAME, in its normal looks while HOST GAME shows selected, and chained in.
        Assert.Contains("PRIVATE LOBBY | font 32 | colour RGBA(0.200, 0.200, 0.300, 1.000) | scale (1.00, 1.00, 1.00) | height - | up - | down INVITE FRIENDS\n"
            + "INVITE FRIENDS | font 57 | colour RGBA(0.200, 0.200, 0.300, 1.000) | scale (1.00, 1.00, 1.00) | height 108 | up PRIVATE LOBBY | down HOST GAME\n"
            + "HOST GAME | font 32 | colour RGBA(1.000, 0.800, 0.000, 1.000) | scale (1.10, 1.10, 1.10) | height 60 | up INVITE FRIENDS | down BACK\n"
            + "BACK | font 32 | colour RGBA(0.200, 0.200, 0.300, 1.000) | scale (1.00, 1.00, 1.00) | height - | up HOST GAME | down -\n", output);
        Assert.Contains("[Janus] INVITE FRIENDS button: inviting the other players\n[Game] the invite overlay opened for an invite", output);
        // Clicking the new button must not run HOST GAME's HostGame call.
        Assert.DoesNotContain("[Game] hosting a game", output);
    }

    [Fact]
    public void UiTreeIsDumpedOnceWhenAskedFor()
    {
        // After back destroys the first screen, a second screen opens, but the tree is still
        // dumped only once.
        string output = Run("host;wait 1;back;host;wait 1", "1");
        Assert.Equal(1, Count(output, "[Janus] UI tree:"));
        Assert.Contains("HostGame rect=", output);
        Assert.Contains("text=\"PRIVATE LOBBY\"", output);
        // The value "yes" gives no dump.
        Assert.DoesNotContain("UI tree", Run("host;wait 1", "yes"));
    }

    [Fact]
    public void LabelRulesAndRebuildingOnReopen()
    {
        // The casing of HOST GAME's label is followed; tags, case and spacing don't stop it being found.
        string output = Run("host Host game;wait 1;show;back;host <b>host   GAME</b>;wait 1;show;back;host <b>HOST GAME</b>;wait 1;show");
        // The button is added again on each of the three screens.
        Assert.Equal(3, Count(output, "[Janus] invite button: added above Host Game"));
        // The leading newline ties the match to the start of a show line. The two mixed-case
        // labels give "Invite friends".
        Assert.Equal(2, Count(output, "\nInvite friends | font 57"));
        Assert.Equal(1, Count(output, "\nINVITE FRIENDS | font 57"));
    }

    [Fact]
    public void TwoHostScreensGetNoButton()
    {
        string output = Run("host;host;wait 1;show");
        Assert.Contains("[Janus] invite button: two Host Game buttons, not added", output);
        Assert.DoesNotContain("INVITE FRIENDS", output);
    }
}
