/*
 * Runs the game through Game.Start and Game.Command and checks the printed screens and saved
 * preferences with xUnit. Tests run one at a time because they share Host's static state, console
 * output, PlayerPrefs and the WEB_HOST variable. Each test starts with emptied preferences and
 * WEB_HOST aimed at a port with nothing listening; Server(true) starts a StudioServer on a fresh
 * port for tests that need answers. Play sets tutorialConfirmed and loads the game before its
 * commands.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// Runs before any test touches PlayerPrefs, whose file path is taken from Path.GetTempPath,
    /// which reads TMPDIR on Unix, so the prefs file lives in a fresh directory for the run.
    /// </summary>
    static GameTests() => Environment.SetEnvironmentVariable("TMPDIR", Directory.CreateTempSubdirectory().FullName);

    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        // With nothing listening, every web request fails with a connection error unless the test
        // calls Server(true).
        Server(false);
    }

    static void Server(bool up)
    {
        // Port 0 lets the system pick a free loopback port, which is released at once so the
        // server or nothing can take it.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        var port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        // The server keeps listening for the rest of the run; later Server calls only move
        // WEB_HOST to a new port.
        if (up) new StudioServer(port, new[] { "alice:secret" });
        Environment.SetEnvironmentVariable("WEB_HOST", "http://127.0.0.1:" + port);
    }

    static string Run(params string[] commands)
    {
        var log = new StringWriter();
        Console.SetOut(log);
        // Clears the quit flag a previous Exit left set.
        Host.quit = false;
        foreach (var c in commands) log.Write(c == "start" ? Game.Start() : Game.Command(c));
        return log.ToString();
    }

    static string Play(params string[] commands)
    {
        PlayerPrefs.SetInt("tutorialConfirmed", 1);
        return Run(commands.Prepend("start").ToArray());
    }

    /// <summary>
    /// Clicks the shape named after "next" on each screen, one frame per click, until the generator
    /// counts the wanted phases or 3000 clicks pass, then prints a fresh screen.
    /// </summary>
    static string Pass(int phases)
    {
        var screen = Run("wait 0");
        for (int i = 0; i < 3000 && Game.Find<Generator>().phaseDone < phases; i++)
            screen = Run("click " + Regex.Match(screen, @"next (\w+)").Groups[1].Value);
        return Run("wait 0");
    }

    static float Material<T>(string name) where T : Component => Game.Find<T>().GetComponent<MeshRenderer>().materials[0].floats[name];

    [Fact]
    public void TheCourseScrollsFasterAndTheTimerStartsAtTheFirstPhase()
    {
        Play();
        // Only PhaseObjects parented to Generator, which leaves out the template under Templates.
        var phases = Host.objects.Select(g => g.GetComponent<PhaseObject>()).Where(p => p?.transform.parent?.gameObject.name == "Generator").ToList();
        // 240 phases 2.5 apart from y 0; the first 40 keep white light, where g + b = 2, and every
        // later one is coloured.
        Assert.Equal(Enumerable.Range(0, 240).Select(i => (i * 2.5f, i >= 40)),
            phases.Select(p => (p.transform.position.y, p.shapeColor[p.shapeIndex].GetComponent<Light2D>().color is var c && c.g + c.b < 2)));
        // No two neighbouring phases share a shape.
        Assert.DoesNotContain(phases.Zip(phases.Skip(1)), p => p.First.shapeIndex == p.Second.shapeIndex);
        // After a second of play the timer still reads zero, and it moves only once the first
        // phase is passed.
        Assert.Matches("Timer: 00:00:000\nLevel: Level 1(?s).*Timer: 00:00:0[1-9]", Run("click Play", "wait 1") + Pass(1));
        Assert.InRange(Game.Find<Generator>().speed, 1.5f, 2);
    }

    [Fact]
    public void MatchingPhasesAreCountedAndTheLevelRisesAtTen() =>
        Assert.Matches("(?s)Level: Level 2.*played Phase.Clone. DissolveWall x10", Play("click Play") + Pass(10));

    [Fact]
    public void AWrongShapeLoses()
    {
        // With no click in 2.5 seconds the player meets a phase as a square and loses: shake,
        // crash sound, lose panel and explosion, then the music fade.
        Assert.Matches("(?s)camera offset.*sound Player: Crash x1\nshows: LosePanel .* Explosion.Clone.\nplayed Music MusicFadeOut", Play("click Play", "wait 2.5"));
        Assert.False(Game.Find<Generator>().running || !PlayerPrefs.HasKey("rawtimer"));
    }

    [Fact]
    public void RetryReloadsTheScene() =>
        Assert.Matches("shows: AskConnectPanel ConnectPanel\n.*\nplayer Square, next \\w+ colour 1.0 1.0 1.0 at 3.00\n$", Play("click Play", "wait 2.5", "click Retry"));

    [Fact]
    public void ALeaderboardFailureIsLoggedAndTheGameGoesOn() =>
        Assert.Matches("warning: .getGeomLeaderboard: Error: Connection refused(?s).*player Circle", Play("click Circle"));

    [Fact]
    public void ConnectKeepsTheUserOrShowsTheRefusal()
    {
        Server(true);
        Assert.Matches("(?s)Error: Wrong username or password.*ConnectDisconnect: Disconnect.*MainButton\nplayed ConnectPanel ConnectFadeOut",
            Play("type Username alice", "type Password bad", "click Connect", "type Password secret", "click Connect", "wait 0"));
        // The password is not saved, and rawtimer holds "0".
        Assert.Equal((false, "0"), (PlayerPrefs.HasKey("password"), PlayerPrefs.GetString("rawtimer")));
    }

    [Fact]
    public void DisconnectForgetsEverything()
    {
        PlayerPrefs.SetString("username", "alice");
        // Static, so it is in place before the scene loads.
        Manager.sessionPassword = "secret";
        Assert.Matches("(?s)shows: MainButton.*scene Tutorial.*ConnectDisconnect: Connect", Play("click Disconnect", "click Skip"));
    }

    [Fact]
    public void RegisterOpensTheSignUpPage() =>
        Assert.Contains("open https://www.studio.example/?page=signup&status=register", Play("click Register"));

    [Fact]
    public void ARefusedBestTimeIsSentAgainAtTheNextStart()
    {
        PlayerPrefs.SetString("username", "alice");
        Manager.sessionPassword = "secret";
        Play("click Play");
        Pass(1);
        Run("wait 2");
        Assert.True(PlayerPrefs.HasKey("timerWaiting"));
        Server(true);
        // With the server up, two reloads put alice's time on the leaderboard and clear
        // timerWaiting.
        Assert.Matches(@"Leaderboard: 1\. alice 00:01:\d+ Level 1", Run("click Retry", "click Retry"));
        Assert.False(PlayerPrefs.HasKey("timerWaiting"));
    }

    [Fact]
    public void TheTutorialEndsAfterTheVideoOrAtEscapeAndSkipIsRemembered()
    {
        // The end panel must not show before the video's 5 seconds have passed and must show after
        // them; Escape ends it early.
        Assert.DoesNotContain("TutorialFadeIn", Run("start", "wait 4.9", "click Replay"));
        Assert.Contains("played EndPanel TutorialFadeIn", Run("wait 5.1"));
        Assert.Contains("played EndPanel TutorialFadeIn", Run("click Replay", "key Escape"));
        // Skip is remembered, so the next start opens SampleScene.
        Assert.Contains("scene SampleScene", Run("click Skip", "start"));
    }

    /// <summary>
    /// Clips last 4 to 6 seconds, so within 6 seconds the music source plays a second one.
    /// </summary>
    [Fact]
    public void AnotherClipFollowsWhenOneEnds() => Assert.Matches("sound Music: Song. x1(?s).*sound Music: Song. x2", Play("click Play", "wait 6"));

    /// <summary>
    /// -6.0 dB matches 20 · log10(0.5) ≈ -6.02, shown again after a restart.
    /// </summary>
    [Fact]
    public void TheVolumeIsSetInDecibelsAndRestored() => Assert.Matches("(?s)volume -6.0 dB.*volume -6.0 dB", Play("type Volume 0.5", "click Exit", "start"));

    [Fact]
    public void ExitQuitsAndSavesAMutedVolumeAsFull()
    {
        Play("type Volume 0", "click Exit");
        // A volume of 0 is saved as 1.
        Assert.True(Host.quit && PlayerPrefs.GetFloat("volume") == 1);
    }

    [Fact]
    public void TheDropdownSampleShowsItsValuesOrTheMissingSelection() =>
        Assert.Matches("Error: Please make a selection(?s).*Selected values: \\| 1 - 2",
            Play("scene Dropdown", "click Submit", "type Plain 1", "type Placeholder 2", "click Submit"));

    [Fact]
    public void TheReviewStepsThroughTheExamplesAndStopsAtBothEnds() =>
        Assert.Matches("(?s)(ExampleName: Dissolve.*){2}(ExampleName: Snow.*){2}ExampleName: Dissolve",
            Play("scene Examples", "key LeftArrow", "key RightArrow", "key RightArrow", "key LeftArrow"));

    [Fact]
    public void DissolveFollowsTheSineOfTime()
    {
        Play("scene Examples", "wait 1");
        Assert.Equal(Math.Sin(0.98 * 0.5), Material<U10PS_DissolveOverTime>("_Cutoff"), 3);
    }

    [Fact]
    public void SnowStartsNearZeroAndFollowsTheSineOfTime()
    {
        Play("scene Examples", "key RightArrow", "wait 0");
        Assert.InRange(Material<U10PS_SnowOverTime>("_SnowAmount"), 0, 0.001);
        Run("wait 1");
        Assert.Equal((Math.Sin((4.71 / 0.6 + 1) * 0.6) + 1) / 2, Material<U10PS_SnowOverTime>("_SnowAmount"), 3);
    }
}
