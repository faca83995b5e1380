/*
 * Drives the second game controller through its menus, levels and input by typed lines, with the
 * random state seeded the same on every load, and checks what the screen shows, which sounds play
 * and where objects end up. Each test loads a fresh controller. Level also starts the given level
 * straight from the main panel, and Of picks the live Baddie2 objects of one kind. Several tests
 * change public tuning fields such as startingHealth, baddieSpeed or numWaves after loading and
 * before starting a level, so that a defeat or a win comes within a few simulated seconds.
 */
using System;
using System.IO;
using System.Linq;
using DorveRa;
using UnityEngine;
using Xunit;
using static Play;

public class GameController2Tests
{
    static GameController2 Level(int level)
    {
        GameController2 game = Load<GameController2>();
        Line("press StartLevel " + level);
        return game;
    }

    /// <summary>
    /// Filters the live Baddie2 objects by their type field; callers use the result only through
    /// Length, Single, Assert.All or Except.
    /// </summary>
    static Baddie2[] Of(GameController2.baddieTypes type)
    {
        return All<Baddie2>().Where(b => b.type == type).ToArray();
    }

    /// <summary>
    /// Assert.IsType fails the test, rather than returning false, when the picture's texture is not
    /// exactly a WebCamTexture, so false means a webcam texture exists but is stopped.
    /// </summary>
    static bool CameraOn(GameController2 game)
    {
        return Assert.IsType<WebCamTexture>(game.camPicture.GetComponent<UnityEngine.UI.Image>().material.mainTexture).isPlaying;
    }

    [Fact]
    public void Start_ShowsTheMainPanelAtTheFirstLocationOfGroup4_InSurroundMode()
    {
        GameController2 game = Load<GameController2>();
        Transform sign = game.swarmLocations4[0].sign.transform;

        Assert.Equal("Main Panel", Screen("shown"));
        Assert.Equal(game.swarmLocations4[0].transform.position, game.player.transform.position);
        // The menus sit at a fixed offset in the sign's own frame: the offset is turned by the
        // sign's rotation before it is added, giving 0.14 units along the sign's x axis and 1.36
        // units back along its z axis.
        Assert.Equal(sign.position + sign.rotation * new Vector3(0.14f, 0f, -1.36f), game.menus.transform.position);
        // Surround mode starts with head tracking, VR and the webcam all off; tracking switches on
        // only once a level starts, as the Modes test shows.
        Assert.False(game.player.GetComponentInChildren<CardboardHead>().trackRotation);
        Assert.False(game.player.GetComponent<Cardboard>().VRModeEnabled);
        Assert.False(CameraOn(game));
    }

    [Fact]
    public void Modes_SetTrackingVRAndReticle_ThenGoToTheMainScreen()
    {
        GameController2 game = Load<GameController2>();
        CardboardHead head = game.player.GetComponentInChildren<CardboardHead>();

        // VR mode turns on tracking and VR together and adds the reticle to the shown list, ahead
        // of the main panel.
        Line("press setVRMode");
        Assert.True(head.trackRotation);
        Assert.True(game.player.GetComponent<Cardboard>().VRModeEnabled);
        Assert.Equal("Reticle, Main Panel", Screen("shown"));

        // Casual mode, picked from the settings menu, returns to the main panel with tracking and
        // VR off, and starting a level in it keeps tracking off.
        Line("press ShowSettingsMenu");
        Line("press setCasualMode");
        Assert.False(head.trackRotation);
        Assert.False(game.player.GetComponent<Cardboard>().VRModeEnabled);
        Assert.Equal("Main Panel", Screen("shown"));
        Line("press StartLevel 1");
        Assert.False(head.trackRotation);

        // Escape from a running level goes back to the main panel; surround mode picked there
        // turns tracking on only at the next StartLevel.
        Line("key Escape");
        Line("press setSurroundMode");
        Assert.Equal("Main Panel", Screen("shown"));
        Line("press StartLevel 1");
        Assert.True(head.trackRotation);
    }

    [Fact]
    public void Menus_ShowOnePanelAtATime()
    {
        Load<GameController2>();

        Line("press ShowSettingsMenu");
        Assert.Equal("Settings Panel", Screen("shown"));
        Line("press ShowStageMenu 2");
        // The stage argument is one lower than the number in the panel's name.
        Assert.Equal("Stage Panel 3", Screen("shown"));
        Line("press ShowIntroMenu");
        Assert.Equal("Intro Panel", Screen("shown"));
        Line("press BackToMainScreen");
        Assert.Equal("Main Panel", Screen("shown"));
    }

    [Fact]
    public void StartLevel_MovesThereAndStartsTheFirstWaveWithoutCountdown()
    {
        GameController2 game = Level(5);
        Vector3 location = game.swarmLocations1[0].transform.position;

        Assert.Equal(location, game.player.transform.position);
        // The radar camera takes the player's x and z but a fixed height of 30.
        Assert.Equal(new Vector3(location.x, 30, location.z), game.radarCamera.transform.position);
        Assert.Equal("LEVEL 5", game.levelText.text);
        Assert.Equal(new string('+', 20), game.healthText.text);
        Assert.Equal("Game Panel, Health Bar, Mini Map", Screen("shown"));
        Assert.Equal("go, game, ambiance", Screen("playing"));
        // Five baddies exist right after the press, with no Wait, so the first wave spawns without
        // a countdown.
        Assert.Equal(5, All<Baddie2>().Length);
    }

    [Fact]
    public void Levels_CycleTheLocationGroups_AndEverySixthAddsAKind()
    {
        foreach (int level in new[] { 1, 2, 3, 4, 8 })
        {
            GameController2 game = Level(level);
            // Groups are picked by level modulo 4 from {4, 1, 2, 3}: level 1 gives group 1, level
            // 3 gives group 3, and levels 4 and 8 both give index 0, group 4.
            SwarmLocation[] group = new[] { game.swarmLocations4, game.swarmLocations1, game.swarmLocations2, game.swarmLocations3 }[level % 4];
            Assert.Equal(group[0].transform.position, game.player.transform.position);
        }

        Level(5);
        // At level 5 every baddie is still a minion after two seconds; level 6 brings exactly one
        // flying baddie and level 18 exactly one flyingHealth.
        Wait(2);
        Assert.All(All<Baddie2>(), b => Assert.Equal(GameController2.baddieTypes.minion, b.type));
        Level(6);
        Assert.Single(Of(GameController2.baddieTypes.flying));
        Level(18);
        Assert.Single(Of(GameController2.baddieTypes.flyingHealth));
    }

    [Fact]
    public void Spawning_PutsMinionsAroundTheSpawnPoints_AndKeepsOneSpecialAliveWhileMinionsLive()
    {
        GameController2 game = Level(12);
        GameObject[] spawnPoints = game.swarmLocations4[0].spawnPoints;

        Assert.Equal(5, Of(GameController2.baddieTypes.minion).Length);
        // The scatter is checked per axis, so a minion may lie anywhere in a square of half-width
        // spawnRandDist around some spawn point; y is not checked. Level 12 uses group 4, as 12
        // modulo 4 is 0.
        Assert.All(Of(GameController2.baddieTypes.minion), minion => Assert.Contains(spawnPoints, point =>
            Math.Abs(minion.transform.position.x - point.transform.position.x) <= game.spawnRandDist &&
            Math.Abs(minion.transform.position.z - point.transform.position.z) <= game.spawnRandDist));
        Assert.Single(Of(GameController2.baddieTypes.vehicle));
        // Killing the one flying special while minions live brings a new one within 1.1 seconds.
        Tap(Of(GameController2.baddieTypes.flying).Single());
        Wait(1.1);
        Assert.Single(Of(GameController2.baddieTypes.flying));

        // The vehicle is spared and everything else is tapped; with no minions left no special is
        // replaced, so 1.1 seconds later the vehicle is the only baddie.
        foreach (Baddie2 baddie in All<Baddie2>().Where(b => b.type != GameController2.baddieTypes.vehicle))
        {
            Tap(baddie);
        }
        Wait(1.1);
        Assert.Single(All<Baddie2>());
    }

    [Fact]
    public void TapsAndClicksTapBaddies_ButNotEmptySpace()
    {
        Level(1);
        Baddie2[] baddies = All<Baddie2>();

        Tap(baddies[0]);
        Tap(baddies[1], "click");
        // A tap at pixel (1, 1) hits nothing and a click kills like a tap, so only the first two
        // baddies go; the comparison keeps the order All returns.
        Line("tap 1 1");

        Assert.Equal(baddies.Skip(2), All<Baddie2>());
    }

    [Fact]
    public void CasualDrags_TurnTheHeadAndTheRadar_ButNotUnder2Pixels()
    {
        GameController2 game = Load<GameController2>();
        Transform head = game.player.GetComponentInChildren<CardboardHead>().transform;
        Line("press setCasualMode");
        Line("press StartLevel 1");

        Line("drag 30 0");
        // A 30-pixel horizontal drag turns the head 19.8 degrees, 0.66 degrees per pixel, checked
        // to three decimals; the radar camera copies that yaw while pitched 90 degrees to look
        // straight down.
        Assert.Equal(19.8f, head.eulerAngles.y, 3);
        Assert.Equal(head.eulerAngles.y, game.radarCamera.transform.eulerAngles.y, 3);
        Assert.Equal(90f, game.radarCamera.transform.eulerAngles.x, 3);
        // A 1-by-1 pixel drag leaves the yaw unchanged.
        Line("drag 1 1");
        Assert.Equal(19.8f, head.eulerAngles.y, 3);
    }

    [Fact]
    public void Defeat_TakesTheSnapshotAndShowsOverwhelmed()
    {
        GameController2 game = Load<GameController2>();
        // Three health points and speed 40 let the baddies use up the health within the first
        // simulated second.
        game.startingHealth = 3;
        game.baddieSpeed = 40;
        Line("press StartLevel 1");
        Wait(1);

        Assert.Equal("End Panel Overwhelmed", Screen("shown"));
        Assert.Equal("dead", Screen("playing"));
        // The defeat snapshot is 640 by 480 and all baddies are removed; the webcam is checked as
        // stopped only after a further second.
        Assert.Equal("a snapshot of 640 x 480", Screen("Picture"));
        Assert.Empty(All<Baddie2>());
        Wait(1);
        Assert.False(CameraOn(game));
    }

    [Fact]
    public void SurvivingTheLevel_ShowsSuccess_ThenNextAndRestart()
    {
        GameController2 game = Load<GameController2>();
        // With a single wave, tapping the first wave's baddies wins the level at once, with no
        // Wait.
        game.numWaves = 1;
        Line("press StartLevel 1");
        foreach (Baddie2 baddie in All<Baddie2>())
        {
            Tap(baddie);
        }

        Assert.Equal("End Panel Success, Next Button", Screen("shown"));
        Assert.Equal("survived", Screen("playing"));
        Line("press NextLevel");
        Assert.Equal("LEVEL 2", game.levelText.text);
        Assert.Equal(5, All<Baddie2>().Length);
        foreach (Baddie2 baddie in All<Baddie2>())
        {
            Tap(baddie);
        }
        // RestartLevel replays level 2 with five fresh baddies rather than advancing.
        Line("press RestartLevel");
        Assert.Equal("LEVEL 2", game.levelText.text);
        Assert.Equal(5, All<Baddie2>().Length);
        // NextLevel pressed straight after StartLevel 16, without a win, must leave the text at
        // level 16.
        Line("press StartLevel 16");
        Line("press NextLevel");
        Assert.Equal("LEVEL 16", game.levelText.text);
    }

    [Fact]
    public void Pause_StopsSoundTrackingAndBaddies_AndEscapeGoesToMainThenQuits()
    {
        GameController2 game = Level(1);
        CardboardHead head = game.player.GetComponentInChildren<CardboardHead>();
        Baddie2 baddie = All<Baddie2>()[0];
        Vector3 before = baddie.transform.position;

        // While paused only the go sound plays, tracking stops and a baddie keeps its position
        // through a full second.
        Line("press PauseGame");
        Wait(1);
        Assert.Equal("Game Panel Paused, Health Bar, Mini Map", Screen("shown"));
        Assert.Equal("go", Screen("playing"));
        Assert.False(head.trackRotation);
        Assert.Equal(before, baddie.transform.position);
        Line("press PauseGame");
        Assert.Equal("Game Panel, Health Bar, Mini Map", Screen("shown"));
        Assert.Equal("go, game, ambiance", Screen("playing"));
        Assert.True(head.trackRotation);
        Assert.NotEqual(before, baddie.transform.position);

        foreach (Baddie2 minion in All<Baddie2>())
        {
            Tap(minion);
        }
        // Pausing right after clearing the wave holds back the next one: four paused seconds spawn
        // nothing.
        Line("press PauseGame");
        Wait(4);
        Assert.Empty(All<Baddie2>());
        Line("press PauseGame");
        // Escape during a level returns to the main panel without quitting; four seconds later the
        // countdown sound is playing there.
        Assert.Equal(0, Quits(() => Line("key Escape")));
        Assert.Equal("Main Panel", Screen("shown"));
        Wait(4);
        Assert.Equal("count", Screen("playing"));
        Line("press StartLevel 1");
        Wait(4);
        Assert.Equal(5, All<Baddie2>().Length);
        // Fifteen damage from a full 20 leaves the player alive, so this Escape is the
        // level-to-menu one that stops the webcam, and only the next Escape, from the main panel,
        // quits.
        game.Damage(15, Vector3.zero);
        Line("key Escape");
        Assert.False(CameraOn(game));
        Assert.Equal(1, Quits(() => Line("key Escape")));
    }

    [Fact]
    public void MuteShowDebugAndLeave()
    {
        GameController2 game = Level(1);

        Line("press Mute");
        // This controller's mute label is upper case, unlike the first game's Unmute.
        Assert.Equal("UNMUTE", game.muteText.text);
        // ShowDebug takes the rest of the line as the debug text and pauses the game.
        Line("press ShowDebug level 1");
        Assert.Equal("Game Panel Paused, Health Bar, Mini Map", Screen("shown"));
        Assert.Equal("level 1", game.debugText.text);
        Assert.Equal(1, Quits(() => Line("press LeaveGame")));
    }

    [Fact]
    public void Vehicles_DropMinionsNearThemselves()
    {
        Level(12);
        Baddie2 vehicle = Of(GameController2.baddieTypes.vehicle).Single();
        Baddie2[] minions = Of(GameController2.baddieTypes.minion);

        // Within four seconds the vehicle drops exactly one minion, found as the one missing from
        // the earlier list; its x and z must each be within 6 units of the vehicle's position
        // after the wait.
        Wait(4);
        Baddie2 dropped = Of(GameController2.baddieTypes.minion).Except(minions).Single();
        Assert.True(Math.Abs(dropped.transform.position.x - vehicle.transform.position.x) <= 6);
        Assert.True(Math.Abs(dropped.transform.position.z - vehicle.transform.position.z) <= 6);
    }
}
