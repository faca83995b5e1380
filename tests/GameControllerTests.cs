/*
 * Drives the first game controller, the splash-and-waves game, through typed lines and checks its
 * panels, labels, sounds, baddies by tag and quit calls. Started waits 3.3 seconds, 0.2 for the
 * splash to clear and three for the countdown, so tests built on it begin with wave 1's five
 * zombies in play. Tests needing a quick defeat or a later wave set startingHealth, baddieSpeed or
 * startWave after Load and before StartGame.
 */
using System;
using System.IO;
using System.Linq;
using DorveRa;
using UnityEngine;
using Xunit;
using static Play;

public class GameControllerTests
{
    /// <summary>Starts the game and waits out the first countdown: wave 1 is in play.</summary>
    static GameController Started()
    {
        GameController game = Load<GameController>();
        Line("press StartGame");
        Wait(3.3);
        return game;
    }

    [Fact]
    public void Start_ShowsTheSplashAndHidesTheGame()
    {
        GameController game = Load<GameController>();

        Assert.Equal("Pause Button, Splash Panel", Screen("shown"));
        Assert.False(game.countDownText.enabled);
        Assert.False(game.debugText.enabled);
        // One plus sign per health point: the defeat test's starting health of 2 shows as two
        // signs.
        Assert.Equal(new string('+', 20), game.healthText.text);
        Assert.Equal("WAVE: 1", game.waveText.text);
    }

    [Fact]
    public void StartGame_SpinsTheSplashAwayThenCountsDownToTheFirstWave()
    {
        GameController game = Load<GameController>();
        Line("press StartGame");
        // After 0.2 seconds the splash is gone and the countdown starts at 3, dropping by one each
        // second; at 3.2 seconds it is hidden, the go sound plays and five zombies are out.
        Wait(0.2);
        Assert.Equal("Plane, Pause Button", Screen("shown"));
        Assert.Equal("3", game.countDownText.text);
        Assert.Equal("count", Screen("playing"));
        Wait(1);
        Assert.Equal("2", game.countDownText.text);
        Wait(1);
        Assert.Equal("1", game.countDownText.text);
        Wait(1);
        Assert.False(game.countDownText.enabled);
        Assert.Equal("go", Screen("playing"));
        Assert.Equal(5, All<Baddie>().Count(b => b.tag == "Zombie"));

        // A second StartGame during play neither restarts nor adds baddies.
        Line("press StartGame");
        Wait(1);
        Assert.Equal("WAVE: 1", game.waveText.text);
        Assert.Equal(5, All<Baddie>().Length);
    }

    [Fact]
    public void TapsAndClicksSmackBaddies_ButNotEmptySpace()
    {
        Started();
        Baddie[] baddies = All<Baddie>();

        Tap(baddies[0]);
        Tap(baddies[1], "click");
        Line("tap 1 1");

        // A click kills like a tap and pixel (1, 1) hits nothing; the comparison keeps the order
        // All returns.
        Assert.Equal(baddies.Skip(2), All<Baddie>());
    }

    [Fact]
    public void ClearingAWave_StartsTheNextWithMoreBaddies()
    {
        GameController game = Started();
        foreach (Baddie baddie in All<Baddie>())
        {
            Tap(baddie);
        }

        Assert.Equal("WAVE: 2", game.waveText.text);
        Assert.Equal("3", game.countDownText.text);
        // Pausing holds the countdown, so four paused seconds spawn nothing; 3.1 seconds after
        // resuming, wave 2 has 10 baddies, twice the first wave's five.
        Line("press PauseGame");
        Wait(4);
        Assert.Empty(All<Baddie>());
        Line("press PauseGame");
        Wait(3.1);
        Assert.Equal(10, All<Baddie>().Length);
    }

    [Fact]
    public void BaddiesThatGetThroughKillThePlane_ThenRestartSplashAndLeave()
    {
        GameController game = Load<GameController>();
        // Two health points and speed 20 let baddies through within five seconds; the console is
        // redirected to read the analytics line.
        game.startingHealth = 2;
        game.baddieSpeed = 20;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        Line("press StartGame");
        Wait(5);

        Assert.Equal("Dead Panel", Screen("shown"));
        Assert.Equal("", game.healthText.text);
        // The analytics record and lastWaveText give 0 although the label read WAVE: 1.
        Assert.Equal("0", game.lastWaveText.text);
        Assert.False(game.waveText.gameObject.activeSelf);
        Assert.Equal("dead", Screen("playing"));
        Assert.Contains("analytics gameOver: lastWave = Wave0", log.ToString());
        Assert.Empty(All<Baddie>());

        Line("press RestartGame");
        Assert.Equal("Plane, Pause Button", Screen("shown"));
        // Restart restores startingHealth, 2, as two plus signs, and the wave label to 1.
        Assert.Equal("++", game.healthText.text);
        Assert.Equal("WAVE: 1", game.waveText.text);
        Line("press BackToSplashScreen");
        Wait(5);
        Assert.Equal("Pause Button, Splash Panel", Screen("shown"));
        Assert.Empty(All<Baddie>());
        Assert.Equal(1, Quits(() => Line("press LeaveGame")));
    }

    [Fact]
    public void Specials_ComeByWave_OneOfEachAtATime()
    {
        string[][] allowed =
        {
            new[] { "Zombie" },
            new[] { "DownerFish", "Zombie" },
            new[] { "DownerFish", "NewIdeaFairy", "Zombie" },
            new[] { "DownerFish", "ElGlitch", "NewIdeaFairy", "Zombie" },
        };
        for (int wave = 2; wave <= 5; wave++)
        {
            GameController game = Load<GameController>();
            game.startWave = wave;
            Line("press StartGame");
            Wait(13);

            string[] tags = All<Baddie>().Select(b => b.tag).ToArray();
            Assert.Equal(allowed[wave - 2], tags.Distinct().OrderBy(t => t));
            // Apart from zombies, no tag may appear twice.
            Assert.All(tags.Where(t => t != "Zombie").GroupBy(t => t), g => Assert.Single(g));
        }
    }

    [Fact]
    public void TheBurgerComesOnceHealthIsUnder80Percent_OneAtATime()
    {
        GameController game = Started();

        // Full health is 20: four damage leaves 16, exactly 80 percent, and no burger comes; one
        // more leaves 15, 75 percent, and one burger appears within three seconds.
        game.Damage(4);
        Wait(2);
        Assert.DoesNotContain(All<Baddie>(), b => b.tag == "FlyingBurger");
        game.Damage(1);
        Wait(3);
        Assert.Single(All<Baddie>(), b => b.tag == "FlyingBurger");
    }

    [Fact]
    public void Pals_StartAtTheSpawnerAndFlyLevel()
    {
        GameController game = Started();

        Wait(6.1);
        Assert.True(All<Baddie>().Length > 5);

        // A zombie spawned directly lands exactly on the given point, matched with the stub's
        // exact ==, and flies level (forward y is 0 to four decimals) toward negative z.
        game.SpawnZombieAt(new Vector3(1, 2, 0));
        Baddie pal = All<Baddie>().Single(b => b.transform.position == new Vector3(1, 2, 0));
        Assert.Equal("Zombie", pal.tag);
        Assert.Equal(0, pal.transform.forward.y, 4);
        Assert.True(pal.transform.forward.z < 0);
    }

    [Fact]
    public void Pause_StopsInputAndBaddies_UntilResumed()
    {
        GameController game = Started();
        Baddie baddie = All<Baddie>()[0];
        Vector3 before = baddie.transform.position;

        Line("press PauseGame");
        Assert.Equal("Resume", game.pauseButton.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.Equal("Plane, Pause Button, Exit Button", Screen("shown"));
        // While paused, a tap kills nothing and a second of waiting leaves the baddie where it
        // was.
        Tap(baddie);
        Wait(1);
        Assert.Equal(before, baddie.transform.position);
        Assert.Equal(5, All<Baddie>().Length);

        Line("press PauseGame");
        Assert.Equal("Pause", game.pauseButton.GetComponentInChildren<UnityEngine.UI.Text>().text);
        Assert.Equal("Plane, Pause Button", Screen("shown"));
        Assert.NotEqual(before, baddie.transform.position);
        // BackToSplashScreen removes every baddie at once, with no Wait.
        Line("press BackToSplashScreen");
        Assert.Empty(All<Baddie>());
    }

    [Fact]
    public void Mute_TogglesTheLabelAndSilencesTheGame()
    {
        GameController game = Load<GameController>();

        Line("press Mute");
        Assert.Equal("Unmute", game.muteText.text);
        Line("press StartGame");
        Wait(3.3);
        // Muted before the start, nothing plays once wave 1 begins; unmuting flips the label back.
        Assert.Equal("", Screen("playing"));
        Line("press Mute");
        Assert.Equal("Mute", game.muteText.text);
    }

    [Fact]
    public void ShowDebug_PausesAndShowsTheText()
    {
        GameController game = Started();

        Line("press ShowDebug spawned 5");

        // ShowDebug pauses the game and shows the words after the command as the debug text.
        Assert.True(game.isPaused);
        Assert.True(game.debugText.enabled);
        Assert.Equal("spawned 5", game.debugText.text);
    }
}
