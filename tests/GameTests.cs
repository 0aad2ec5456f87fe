using System;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job of the game, played from the start through the example's scenes and commands.
/// </summary>
public class GameTests
{
    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        GlobalVars.scoreForGame = 0;
        UnityEngine.Random.InitState(3);
        Game.Start();
    }

    private static GameObject Tank => GameObject.FindGameObjectWithTag("Player");
    private static player Player => Tank.GetComponent<player>();
    private static enemy[] Enemies => Object.FindObjectsOfType<enemy>();
    private static string Rate => GameObject.Find("rateText").GetComponent<Text>().text;

    private static string Play(params string[] commands)
    {
        return commands.Select(Game.Command).ToArray().Last();
    }

    /// <summary>
    /// The level that a previous run saved, replayed from the menu, past its intro.
    /// </summary>
    private static string Replay(int level)
    {
        PlayerPrefs.SetInt("lastLevel", level);
        return Play("wait 0.1", "click ButtonReplay", "wait 4.1");
    }

    private static string DragAt(Vector3 world)
    {
        Vector3 p = Player.cam.WorldToScreenPoint(world);
        return FormattableString.Invariant($"drag {p.x} {p.y}");
    }

    private static string RunExample(string lang, string input)
    {
        var start = new ProcessStartInfo("dotnet", typeof(Game).Assembly.Location) { RedirectStandardInput = true, RedirectStandardOutput = true };
        start.Environment["LANG"] = lang;
        start.Environment.Remove("LC_ALL");
        start.Environment.Remove("LC_MESSAGES");
        using Process process = Process.Start(start);
        process.StandardInput.Write(input);
        process.StandardInput.Close();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        return output;
    }

    [Fact]
    public void MenuShowsBestResultAndButtonsWithReplayLockedUntilALevelIsSaved()
    {
        Assert.Contains("BestResultText: Best Result:\nBestResultCout: 0\nButtonReplay: Replay (not interactable)\nButtonPlay: New Game\nButtonExit: Exit\n", Game.Screen());
        Assert.StartsWith("[menu]", Play("click ButtonReplay"));
        PlayerPrefs.SetInt("bestScoreCount", 42);
        Game.Start();
        Assert.Contains("BestResultCout: 42\n", Game.Screen());
    }

    [Fact]
    public void NewGameLoadsLevel1AndSetsTheTankGoingAfterTheIntro()
    {
        Assert.StartsWith("[Level1]\nScoreCount: 0\nrateRound: Round 1\n", Play("click ButtonPlay"));
        Assert.Contains("player: health 100 at (540, 364), frozen\n", Game.Screen());
        Assert.Contains("player: health 100 at (540, 364)\n", Play("wait 5"));
        Assert.Equal(1, PlayerPrefs.GetInt("lastLevel"));
    }

    [Fact]
    public void FinishedAdRestoresTheScoreBeforeTheSavedLevelAndLoadsIt()
    {
        PlayerPrefs.SetInt("scoreBeforeLastLevel", 120);
        GlobalVars.scoreForGame = 500;
        Assert.StartsWith("[Level3]\nScoreCount: 120\n", Replay(3));
    }

    [Fact]
    public void ExitEndsTheProgram()
    {
        string output = RunExample("C.UTF-8", "click ButtonExit\nclick ButtonPlay\n");
        Assert.Contains("[menu]", output);
        Assert.DoesNotContain("[Level1]", output);
    }

    [Fact]
    public void LevelStartsFrozenFadesTheTitleAfter3sAndSetsAllGoing1sLater()
    {
        Play("click ButtonPlay");
        mainBihaviar[] actors = Object.FindObjectsOfType<mainBihaviar>();
        Assert.Equal(4, actors.Length);
        Assert.Contains("rateRound: Round 1", Play("wait 2.9"));
        string faded = Play("wait 0.2");
        Assert.DoesNotContain("Round", faded);
        Assert.All(actors, a => Assert.False(a.getFreeze()));
        Play("wait 1");
        Assert.All(actors, a => Assert.True(a.getFreeze()));
    }

    [Fact]
    public void DragTurnsTheTankToThePointerAndLaunchesItWithTheChargedForce()
    {
        Play("click ButtonPlay", "wait 4.1");
        Play("drag 763 364");
        Vector3 velocity = Tank.GetComponent<Rigidbody>().velocity;
        Assert.Equal(15, velocity.magnitude, 0);
        Assert.True(velocity.normalized.x > 0.999f);
        Assert.True(Tank.transform.right.x > 0.999f);
    }

    [Fact]
    public void DragDuringTheIntroIsIgnored()
    {
        Play("click ButtonPlay", "drag 763 364");
        Assert.Equal(0, Tank.GetComponent<Rigidbody>().velocity.magnitude);
    }

    [Fact]
    public void RammingDamagesTheEnemyAndScoresDamageTimesAGrowingCombo()
    {
        Play("click ButtonPlay", "wait 4.1");
        enemy target = Enemies[0];
        Play(DragAt(target.transform.position), "wait 0.6");
        int first = 20 - (int)target.m_HealsSlider.value;
        Play(DragAt(Tank.transform.position - target.transform.position + Tank.transform.position), "wait 0.6");
        Play(DragAt(target.transform.position), "wait 0.6");
        int second = 20 - first - (int)target.m_HealsSlider.value;
        Assert.True(first > 0 && second > 0);
        Assert.Equal("2", Rate);
        Assert.Equal(first + 2 * second, GlobalVars.scoreForGame);
        Assert.Equal(first + 2 * second, PlayerPrefs.GetInt("bestScoreCount"));
    }

    [Fact]
    public void ComboStopsAt10AndAShellHitSetsItBackTo1()
    {
        Play("click ButtonPlay", "wait 4.1");
        enemy target = Enemies[0];
        Play(DragAt(target.transform.position), "wait 0.6");
        GameObject.Find("rateText").GetComponent<Text>().text = "10";
        Play(DragAt(Tank.transform.position - target.transform.position + Tank.transform.position), "wait 0.6");
        Play(DragAt(target.transform.position), "wait 0.6");
        Assert.Equal("10", Rate);
        while (Player.m_HealsSlider.value == 100)
        {
            Play("wait 0.02");
        }
        Assert.Equal("1", Rate);
    }
}
