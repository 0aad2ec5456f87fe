/*
 * Drives the game through Game.Command strings ("click", "wait", "drag") and checks the text it
 * returns or that Game.Screen gives, along with objects, sliders, prefs and score read straight
 * from the scene. Every test shares static state (scene manager, PlayerPrefs, GlobalVars), so
 * parallel runs are turned off and the constructor rebuilds a known start before each test.
 * Helpers turn world points into screen drags, ram or kill enemies, poll in 0.02 s steps until a
 * condition holds, and RunExample launches the program as its own process to check exit and
 * language handling.
 */
using System;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each job of the game, played from the start through the example's scenes and commands. Dice are seeded.
/// </summary>
public class GameTests
{
    public GameTests()
    {
        // The first start ends the scene that the previous test left.
        Game.Start();
        // Prefs, score and seed are cleared before the second start, so the menu reads an empty
        // best score and later dice rolls repeat from seed 3.
        PlayerPrefs.DeleteAll();
        GlobalVars.scoreForGame = 0;
        UnityEngine.Random.InitState(3);
        Game.Start();
    }

    /// <summary>
    /// Each property searches again on every access, so after a scene reload it finds the new
    /// objects rather than destroyed ones.
    /// </summary>
    private static GameObject Tank => GameObject.FindGameObjectWithTag("Player");
    private static player Player => Tank.GetComponent<player>();
    private static float Health => Player.m_HealsSlider.value;
    private static enemy[] Enemies => Object.FindObjectsOfType<enemy>();
    private static Text Rate => GameObject.Find("rateText").GetComponent<Text>();

    /// <summary>
    /// ToArray runs every command in order; taking Last straight from the projection could evaluate
    /// only the final one. Returns the last command's output, and throws if no command is given.
    /// </summary>
    private static string Play(params string[] commands) => commands.Select(Game.Command).ToArray().Last();

    /// <summary>
    /// The level that a previous run saved, replayed from the menu, past its intro.
    /// </summary>
    private static string Replay(int level)
    {
        // The level must be saved before the click, since Replay is only interactable once
        // lastLevel exists. The 4.1 s wait passes the 3 s title plus the 1 s before everything
        // moves.
        PlayerPrefs.SetInt("lastLevel", level);
        return Play("wait 0.1", "click ButtonReplay", "wait 4.1");
    }

    private static string DragAt(Vector3 world)
    {
        Vector3 p = Player.cam.WorldToScreenPoint(world);
        // Invariant formatting keeps a dot as the decimal separator whatever the culture, so the
        // command parser reads the coordinates.
        return FormattableString.Invariant($"drag {p.x} {p.y}");
    }

    /// <summary>
    /// Backs off, then rams the enemy; gives the damage and the combo just before and after the hit.
    /// </summary>
    private static (int damage, int before, int after) Ram(enemy target)
    {
        float health = target.m_HealsSlider.value;
        // Dragging to a point 2 units behind the tank first gives the run-up; 0.8 s later the drag
        // at the enemy launches the ram.
        Play(DragAt(Tank.transform.position - 2 * Vector3.forward), "wait 0.8", DragAt(target.transform.position));
        string before = Rate.text;
        // Polls up to 50 steps of 0.02 s (1 s) until the enemy's health moves; before keeps the
        // combo from the step just ahead of the hit. If nothing lands, damage comes back as 0.
        for (int i = 0; i < 50 && target.m_HealsSlider.value == health; i++)
        {
            before = Rate.text;
            Play("wait 0.02");
        }
        return ((int)(health - target.m_HealsSlider.value), int.Parse(before), int.Parse(Rate.text));
    }

    private static void WaitFor(Func<bool> done)
    {
        // No step limit: a condition that never holds keeps the test looping.
        while (!done())
        {
            Play("wait 0.02");
        }
    }

    private static GameObject DropPowerUp()
    {
        // TakeWhile checks for a healsUp object before each kill, so enemies are destroyed one at
        // a time, 0.1 s apart, only until a power-up appears; null if none drops.
        foreach (enemy e in Enemies.TakeWhile(e => GameObject.FindGameObjectWithTag("healsUp") == null))
        {
            e.setDamage(100);
            Play("wait 0.1");
        }
        return GameObject.FindGameObjectWithTag("healsUp");
    }

    private static string RunExample(string lang, string input)
    {
        var start = new ProcessStartInfo("dotnet", typeof(Game).Assembly.Location) { RedirectStandardInput = true, RedirectStandardOutput = true };
        // LC_ALL and LC_MESSAGES are removed because they override LANG when choosing the locale.
        start.Environment["LANG"] = lang;
        start.Environment.Remove("LC_ALL");
        start.Environment.Remove("LC_MESSAGES");
        using Process process = Process.Start(start);
        process.StandardInput.Write(input);
        // Closing input marks its end, so the program stops reading commands; ReadToEnd then waits
        // for all its output.
        process.StandardInput.Close();
        return process.StandardOutput.ReadToEnd();
    }

    [Fact]
    public void MenuShowsBestResultAndButtonsWithReplayLockedUntilALevelIsSaved()
    {
        // With no lastLevel saved, Replay is shown as not interactable and clicking it stays on
        // the menu.
        Assert.Contains("BestResultText: Best Result:\nBestResultCout: 0\nButtonReplay: Replay (not interactable)\nButtonPlay: New Game\nButtonExit: Exit\n", Game.Screen());
        Assert.StartsWith("[menu]", Play("click ButtonReplay"));
        PlayerPrefs.SetInt("bestScoreCount", 42);
        Game.Start();
        Assert.Contains("BestResultCout: 42\n", Game.Screen());
    }

    [Fact]
    public void NewGameLoadsLevel1AndSetsTheTankGoingAfterTheIntro()
    {
        GlobalVars.scoreForGame = 50;
        // The 50 set beforehand shows as 0, so a new game resets the score.
        Assert.StartsWith("[Level1]\nScoreCount: 0\nrateRound: Round 1\n", Play("click ButtonPlay"));
        Assert.Contains("player: health 100 at (540, 364), frozen\n", Game.Screen());
        Assert.Contains("player: health 100 at (540, 364)\n", Play("wait 5"));
    }

    [Fact]
    public void FinishedAdRestoresTheScoreBeforeTheSavedLevelAndLoadsIt()
    {
        Play("click ButtonPlay");
        Assert.Equal(1, PlayerPrefs.GetInt("lastLevel"));
        Game.Start();
        PlayerPrefs.SetInt("scoreBeforeLastLevel", 120);
        GlobalVars.scoreForGame = 500;
        // The score saved before the level (120) wins over the current 500.
        Assert.StartsWith("[Level3]\nScoreCount: 120\n", Replay(3));
    }

    [Fact]
    public void ExitEndsTheProgram()
    {
        // Once Exit is clicked, the following Play must produce no Level1.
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
        // 2.9 s still shows the round, 3.1 s does not, yet all four actors wait until 4.1 s.
        Assert.Contains("rateRound: Round 1", Play("wait 2.9"));
        Assert.DoesNotContain("Round", Play("wait 0.2"));
        Assert.All(actors, a => Assert.False(a.getCanAct()));
        Play("wait 1");
        Assert.All(actors, a => Assert.True(a.getCanAct()));
    }

    [Fact]
    public void DragTurnsTheTankToThePointerAndLaunchesItWithTheChargedForceButNotDuringTheIntro()
    {
        // A drag during the intro leaves the tank still; the same drag after it gives speed 15
        // towards +x and turns the tank to face that way.
        Play("click ButtonPlay", "drag 763 364");
        Rigidbody body = Tank.GetComponent<Rigidbody>();
        Assert.Equal(0, body.velocity.magnitude);
        Play("wait 4.1", "drag 763 364");
        Assert.Equal(15, body.velocity.magnitude, 0);
        Assert.True(body.velocity.normalized.x > 0.999f && Tank.transform.right.x > 0.999f);
    }

    [Fact]
    public void RammingDamagesTheEnemyAndScoresDamageTimesAComboThatStopsAt10()
    {
        Play("click ButtonPlay", "wait 4.1");
        enemy target = Enemies[0];
        var first = Ram(target);
        Assert.True(first.damage > 0);
        // Score is damage times the combo after the hit, and the best score is saved at once.
        Assert.Equal(first.damage * first.after, GlobalVars.scoreForGame);
        Assert.Equal(first.damage * first.after, PlayerPrefs.GetInt("bestScoreCount"));
        var second = Ram(target);
        Assert.True(second.damage > 0);
        Assert.Equal(second.before + 1, second.after);
        // Forcing the combo to 10 checks that the next hit leaves it at 10 rather than 11.
        Rate.text = "10";
        var third = Ram(target);
        Assert.True(third.damage > 0);
        Assert.Equal(10, third.after);
    }

    [Fact]
    public void DestroyedEnemyExplodesAndTheLastOneLeadsToTheNextLevel()
    {
        Play("click ButtonPlay", "wait 4.1");
        enemy last = Enemies[0];
        last.setDamage(20);
        Assert.DoesNotContain("enemy1", Play("wait 0.1"));
        Assert.True(last.destroy.isPlaying);
        // Times add from the kill: still Level1 at 2.9 s, Level2 by 3.2 s.
        Assert.StartsWith("[Level1]", Play("wait 2.8"));
        Assert.StartsWith("[Level2]", Play("wait 0.3"));
    }

    [Fact]
    public void KillingOneOfSeveralKeepsTheLevelAndTheLastOfLevel20ReturnsToTheMenu()
    {
        Replay(20);
        enemy[] all = Enemies;
        all[0].setDamage(100);
        // One kill among several keeps Level20 past 3.1 s; the last kill of level 20 leads back to
        // the menu.
        Assert.StartsWith("[Level20]", Play("wait 3.1"));
        foreach (enemy e in all.Skip(1))
        {
            e.setDamage(100);
            Play("wait 0.1");
        }
        Assert.StartsWith("[menu]", Play("wait 6"));
    }

    [Fact]
    public void BossIsReplacedByThreeSmallEnemiesAlreadyGoing()
    {
        Replay(5);
        bossEnemy boss = Object.FindObjectsOfType<bossEnemy>().Single();
        Vector3 at = boss.transform.position;
        boss.setDamageBoss(40);
        Play("wait 0.02");
        enemy[] small = Enemies.Where(e => e.gameObject.name != "enemy1").ToArray();
        // Destroyed objects compare equal to null through Unity's overloaded ==.
        Assert.True(boss == null);
        Assert.Equal(3, small.Length);
        Assert.All(small, e => Assert.True(e.getCanAct() && (e.transform.position - at).magnitude < 0.1f));
    }

    [Fact]
    public void EnemiesTurnToThePlayerCloseInAndFireShellsInTurn()
    {
        Play("click ButtonPlay");
        Assert.Empty(GameObject.FindGameObjectsWithTag("shell"));
        Play("wait 4.1");
        enemy hunter = Enemies[0];
        Func<float> distance = () => (hunter.transform.position - Tank.transform.position).magnitude;
        float start = distance();
        WaitFor(() => GameObject.FindGameObjectWithTag("shell") != null);
        Rigidbody shot = GameObject.FindGameObjectWithTag("shell").GetComponent<Rigidbody>();
        Assert.True(Vector3.Dot(hunter.transform.forward, (Tank.transform.position - hunter.transform.position).normalized) > 0.95f);
        Assert.True(Vector3.Dot(shot.velocity.normalized, hunter.transform.forward) > 0.99f);
        Assert.True(distance() < start);
        Play("wait 6");
        // After 6 s the enemy holds 2.5 to 3.5 units away, and at least two shells have hit.
        Assert.InRange(distance(), 2.5f, 3.5f);
        Assert.True(Health <= 80);
        Game.Start();
        Replay(20);
        for (int i = 0; i < 10; i++)
        {
            // Velocities are zeroed each step, so at most one enemy may start moving per step.
            Array.ForEach(Enemies, e => e.GetComponent<Rigidbody>().velocity = Vector3.zero);
            Play("wait 0.02");
            Assert.True(Enemies.Count(e => e.GetComponent<Rigidbody>().velocity.magnitude > 0) <= 1);
        }
    }

    [Fact]
    public void ShellHitCosts10HealthAnd10ScoreResetsTheComboAndExplodes()
    {
        Play("click ButtonPlay", "wait 4.1");
        Rate.text = "5";
        WaitFor(() => Health < 100);
        // From 100 health and 0 score, one shell gives 90 and -10, and the combo set to 5 drops to
        // 1.
        Assert.Equal(90, Health);
        Assert.Equal(-10, GlobalVars.scoreForGame);
        Assert.Equal("1", Rate.text);
        Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.gameObject.name == "ShellExplosion" && p.isPlaying);
        Assert.Empty(GameObject.FindGameObjectsWithTag("shell"));
    }

    [Fact]
    public void ShellThatMissesExplodesOnTheBorder()
    {
        Play("click ButtonPlay", "wait 4.1");
        WaitFor(() => GameObject.FindGameObjectWithTag("shell") != null);
        GameObject shot = GameObject.FindGameObjectWithTag("shell");
        // Dragging the tank away makes the shell miss; it must be gone within 2 s without costing
        // health.
        Play("drag 1000 364", "wait 2");
        Assert.True(shot == null);
        Assert.Equal(100, Health);
    }

    [Fact]
    public void FlamethrowerBurnsAndRestsByTurnsAndItsFlameHurtsThreeHitsInFour()
    {
        Play("click ButtonPlay", "wait 4");
        ParticleSystem flame = GameObject.Find("flame").GetComponent<ParticleSystem>();
        float last = Time.time;
        for (int turn = 0; turn < 4; turn++)
        {
            bool burning = flame.isPlaying;
            WaitFor(() => flame.isPlaying != burning);
            // The first switch comes at least 2 s after the wait, later ones 1 to 5.1 s apart.
            Assert.InRange(Time.time - last, turn == 0 ? 2 : 1, 5.1f);
            last = Time.time;
        }
        Player.m_HealsSlider.value = 100;
        for (int i = 0; i < 80; i++)
        {
            // 80 direct collision calls at full health must cost between 50 and 70.
            flame.GetComponent<fire>().OnParticleCollision(Tank);
        }
        Assert.InRange(100 - Health, 50, 70);
    }

    [Fact]
    public void DestroyedPlayerExplodesAndTheMenuShowsAgain()
    {
        PlayerPrefs.SetInt("bestScoreCount", 42);
        Play("click ButtonPlay", "wait 4.1");
        player dead = Player;
        dead.setDamage(100);
        Assert.DoesNotContain("player:", Play("wait 0.1"));
        Assert.True(dead.destroy.isPlaying);
        Assert.StartsWith("[Level1]", Play("wait 2.8"));
        // The saved best of 42 survives the death and shows on the menu by 3.2 s.
        Assert.Contains("BestResultCout: 42\n", Play("wait 0.3"));
    }

    [Fact]
    public void DroppedPowerUpSpinsEitherWayAndHeals50NoMoreThanTheMaximumAndGoes()
    {
        Replay(20);
        GameObject powerUp = DropPowerUp();
        PowerUpRotation spin = powerUp.GetComponent<PowerUpRotation>();
        spin.SetRotationSpeed(90);
        foreach (int turn in new[] { 9, -9 })
        {
            float before = powerUp.transform.eulerAngles.z;
            Play("wait 0.1");
            // At 90 degrees a second, 0.1 s turns 9 degrees; adding 540, taking modulo 360 and
            // subtracting 180 wraps the change into -180..180, e.g. 355 to 4 gives 9, and reversed
            // gives -9.
            Assert.Equal(turn, (powerUp.transform.eulerAngles.z - before + 540) % 360 - 180, 2);
            spin.SetReverse(true);
        }
        Player.m_HealsSlider.value = 30;
        Play(DragAt(powerUp.transform.position), "wait 0.6");
        Assert.True(powerUp == null);
        // 30 plus 50 gives 80; the second pickup from 80 stops at 100.
        Assert.Equal(80, Health);
        Tank.transform.position = DropPowerUp().transform.position;
        Play("wait 0.02");
        Assert.Equal(100, Health);
    }

    [Fact]
    public void CameraKeepsAWorldWidthOf14AndAHalfUnitsWhateverTheScreen()
    {
        Play("click ButtonPlay");
        Camera cam = Player.cam;
        Assert.True(cam.orthographic);
        // Width is 2 × orthographicSize × aspect, so at 1920×1080 the size must become about
        // 4.078.
        Assert.Equal(14.5f, 2 * cam.orthographicSize * cam.pixelWidth / cam.pixelHeight, 3);
        cam.pixelWidth = 1920;
        cam.pixelHeight = 1080;
        Play("wait 0.02");
        Assert.Equal(14.5f, 2 * cam.orthographicSize * cam.pixelWidth / cam.pixelHeight, 3);
    }

    [Theory]
    [InlineData("ru_RU.UTF-8", "Новая игра", "Раунд 1")]
    [InlineData("zh_CN.UTF-8", "新游戏", "回合 1")]
    [InlineData("zh_TW.UTF-8", "新游戏", "回合 1")]
    public void MenuAndRoundAreInTheSystemsLanguage(string lang, string newGame, string round)
    {
        // zh_TW expects the same simplified text as zh_CN.
        string output = RunExample(lang, "click ButtonPlay\n");
        Assert.Contains("ButtonPlay: " + newGame, output);
        Assert.Contains("rateRound: " + round, output);
    }
}
