using System;
using System.Collections.Generic;
using System.Linq;
using DorveRa;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The controllers' scenes, built in code as the engine would load them. Missing art is a plain
/// placeholder: named sound clips and empty images.
/// </summary>
public static class Scenes
{
    /// <summary>The panels, buttons and models that the screen shows while they are active.</summary>
    public static readonly List<GameObject> shown = new List<GameObject>();

    /// <summary>
    /// Each name becomes a shown panel under Menus and a key in a dictionary, so later children can
    /// be attached by name; a repeated name would make ToDictionary throw.
    /// </summary>
    static readonly string[] menuPanels =
    {
        "Main Panel", "Settings Panel", "Game Panel", "Game Panel Paused", "End Panel Success", "End Panel Overwhelmed", "Intro Panel",
        "Stage Panel 1", "Stage Panel 2", "Stage Panel 3", "Stage Panel 4", "Stage Panel 5", "Stage Panel 6", "Stage Panel 7"
    };

    public static GameController BuildGameController()
    {
        Begin();
        // The tag lets Camera.main find this camera.
        GameObject camera = Make("Main Camera", null, typeof(Camera));
        camera.tag = "MainCamera";
        // Make leaves the rotation at identity, so the camera looks along +z from z -10.
        camera.transform.position = new Vector3(0, 1, -10);

        // The AudioSource sits on the same object as the controller.
        GameController controller = Make("Game Controller", null, typeof(AudioSource)).AddComponent<GameController>();
        controller.plane = Show(Make("Plane", null));
        // The plane sits at finishZ, the depth at which Baddie.Update counts a baddie as through
        // and calls Damage.
        controller.plane.transform.position = new Vector3(0, 0.5f, controller.finishZ);

        // Labels start empty except mute, which starts with the controller's muteTitle.
        controller.healthText = Label("Health", null, "");
        controller.waveText = Label("Wave", null, "");
        controller.countDownText = Label("Countdown", null, "");
        controller.muteText = Label("Mute", null, controller.muteTitle);
        controller.debugText = Label("Debug", null, "");
        controller.pauseButton = Show(Make("Pause Button", null, typeof(Button))).GetComponent<Button>();
        // The Pause label is a child of the pause button, so it shows the controller's pauseText.
        Label("Pause", controller.pauseButton.transform, controller.pauseText);
        controller.exitButton2 = Show(Make("Exit Button", null, typeof(Button))).GetComponent<Button>();

        // The splash sits on a canvas beyond z 10, so that it spins away toward the camera.
        GameObject canvas = Make("Canvas", null, typeof(RectTransform));
        // The camera is at z -10, so this canvas is 30 units in front of it.
        canvas.transform.position = new Vector3(0, 0, 20);
        controller.splashScreenPanel = Panel("Splash Panel", canvas.transform);
        controller.deadPanel = Panel("Dead Panel", null);
        controller.lastWaveText = Label("Last Wave Completed", controller.deadPanel, "");
        // Made inactive after the label is added, so the panel and its Last Wave Completed text
        // stay out of Screen until the panel is shown.
        controller.deadPanel.gameObject.SetActive(false);

        // Placeholder clips carry only a name, which Screen prints while a source plays them.
        controller.countSound = Clip("count");
        controller.goSound = Clip("go");
        controller.deadSound = Clip("dead");

        // The first zombie spawns no pals; the second calls SpawnZombieAt every 6 seconds through
        // Baddie.Update.
        controller.zombiePrefabs = new[] { BaddiePrefab("Zombie", 0), BaddiePrefab("Zombie", 6) };
        // The tag is what Baddie.GoAway passes to DecrementBaddieCount and what Screen prints.
        controller.downerFishPrefab = BaddiePrefab("DownerFish", 0);
        controller.newIdeaFairyPrefab = BaddiePrefab("NewIdeaFairy", 0);
        controller.elGlitchPrefab = BaddiePrefab("ElGlitch", 0);
        controller.flyingBurgerPrefab = BaddiePrefab("FlyingBurger", 0);
        return controller;
    }

    public static GameController2 BuildGameController2()
    {
        Begin();
        // The camera is a child of the head, which sits 1.6 above the player, so the camera
        // follows the head's position and rotation.
        GameObject player = Make("Player", null, typeof(Cardboard));
        GameObject head = Make("Head", player.transform, typeof(CardboardHead));
        head.transform.localPosition = new Vector3(0, 1.6f, 0);
        GameObject camera = Make("Main Camera", head.transform, typeof(Camera));
        camera.tag = "MainCamera";
        Show(Make("Reticle", camera.transform, typeof(CardboardReticle)));

        GameObject radar = Make("Radar Camera", null, typeof(Camera));
        // Placed 30 units up with a pitch of 90, so it looks straight down. It is not tagged, so
        // Camera.main stays the head camera.
        radar.transform.position = new Vector3(0, 30, 0);
        radar.transform.eulerAngles = new Vector3(90, 0, 0);
        MiniMap miniMap = radar.AddComponent<MiniMap>();
        miniMap.player = player;
        miniMap.radarCam = radar.GetComponent<Camera>();

        GameController2 controller = Make("Game Controller", null, typeof(AudioSource)).AddComponent<GameController2>();
        // The wave count starts at 0 for this scene.
        controller.startWave = 0;
        controller.player = player;
        controller.radarCamera = miniMap.radarCam;
        controller.menus = Make("Menus", null, typeof(RectTransform));
        Dictionary<string, RectTransform> panels = menuPanels.ToDictionary(name => name, name => Panel(name, controller.menus.transform));
        controller.endPanelNextBtn = Show(Make("Next Button", panels["End Panel Success"], typeof(Button))).GetComponent<Button>();
        // Both images start without a sprite, so Screen lists them only after the controller gives
        // them one.
        controller.picture = (RectTransform)Make("Picture", panels["End Panel Overwhelmed"], typeof(RectTransform), typeof(Image)).transform;
        controller.camPicture = (RectTransform)Make("Cam Picture", panels["Game Panel"], typeof(RectTransform), typeof(Image)).transform;

        // There is one location for each group, at the position and facing that Location derives
        // from the group number.
        controller.swarmLocations1 = new[] { Location(1) };
        controller.swarmLocations2 = new[] { Location(2) };
        controller.swarmLocations3 = new[] { Location(3) };
        controller.swarmLocations4 = new[] { Location(4) };

        controller.healthText = Label("Health", null, "");
        controller.muteText = Label("Mute", null, controller.muteString);
        controller.levelText = Label("Level", null, "");
        controller.debugText = Label("Debug", null, "");
        controller.healthBar = Panel("Health Bar", null);
        controller.miniMap = Panel("Mini Map", null);
        controller.leftDamage = Panel("Left Damage", null);
        controller.rightDamage = Panel("Right Damage", null);

        // The music source gets no clip here; menuMusic and gameMusic are only handed to the
        // controller. Ambiance gets its clip at once.
        controller.musicSource = Make("Music", null, typeof(AudioSource)).GetComponent<AudioSource>();
        controller.ambianceSource = Make("Ambiance", null, typeof(AudioSource)).GetComponent<AudioSource>();
        controller.ambianceSource.clip = Clip("ambiance");
        controller.menuMusic = Clip("menu");
        controller.gameMusic = Clip("game");
        controller.countSound = Clip("count");
        controller.goSound = Clip("go");
        controller.deadSound = Clip("dead");
        controller.survivedSound = Clip("survived");

        Baddie2 minion = Baddie2Prefab(GameController2.baddieTypes.minion);
        Baddie2 vehicle = Baddie2Prefab(GameController2.baddieTypes.vehicle);
        // A vehicle refers to the minion prefab and, through Baddie2.Update, calls SpawnMinionAt
        // with it every 4 seconds.
        vehicle.minion = minion;
        vehicle.timeBetweenMinions = 4;
        // The same flying-health prefab also ends the baddiePrefabs array, so both arrays share
        // one template.
        controller.flyingHealthPrefab = new[] { Baddie2Prefab(GameController2.baddieTypes.flyingHealth) };
        controller.baddiePrefabs = new[] { minion, Baddie2Prefab(GameController2.baddieTypes.flying), vehicle, controller.flyingHealthPrefab[0] };
        return controller;
    }

    /// <summary>
    /// PlayerLoop.Clear empties the scene, pending destroys, coroutines and input, but leaves the
    /// frame counter and time running.
    /// </summary>
    static void Begin()
    {
        PlayerLoop.Clear();
        shown.Clear();
    }

    static GameObject Make(string name, Transform parent, params Type[] types)
    {
        GameObject made = new GameObject(name, types);
        // The parent is set first and the local pose is reset after it, so a child starts at its
        // parent's origin facing the parent's way.
        made.transform.SetParent(parent);
        made.transform.localPosition = Vector3.zero;
        made.transform.localRotation = Quaternion.identity;
        return made;
    }

    /// <summary>
    /// Returns its argument, so a Show call can wrap a Make call in one expression.
    /// </summary>
    static GameObject Show(GameObject part)
    {
        shown.Add(part);
        return part;
    }

    static RectTransform Panel(string name, Transform parent)
    {
        return (RectTransform)Show(Make(name, parent, typeof(RectTransform))).transform;
    }

    /// <summary>
    /// Labels are not added to shown; Screen finds them by their Text component instead.
    /// </summary>
    static Text Label(string name, Transform parent, string text)
    {
        Text label = Make(name, parent, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }

    static AudioClip Clip(string name)
    {
        // A clip carries only its name.
        return new AudioClip { name = name };
    }

    /// <summary>A location, facing its own way, with its sign and two spawn points ahead in view.</summary>
    static SwarmLocation Location(int group)
    {
        SwarmLocation location = Make("Location " + group, null, typeof(SwarmLocation)).GetComponent<SwarmLocation>();
        // Locations are 100 apart along x and turn 90 degrees per group: group 1 is at x 100 with
        // yaw 0, and group 2 at x 200 with yaw 90.
        location.transform.position = new Vector3(100 * group, 0, 0);
        location.transform.eulerAngles = new Vector3(0, 90 * (group - 1), 0);
        location.sign = Make("Sign", location.transform);
        // The sign is 3 units ahead and 1.5 up in the location's own frame, so it turns with the
        // location.
        location.sign.transform.localPosition = new Vector3(0, 1.5f, 3);
        location.spawnPoints = new[] { Make("Spawn Point", location.transform), Make("Spawn Point", location.transform) };
        // The spawn points are 20 ahead and 4 to each side in local space. For group 2, with yaw
        // 90, local (-4, 0, 20) lies at world (220, 0, 4).
        location.spawnPoints[0].transform.localPosition = new Vector3(-4, 0, 20);
        location.spawnPoints[1].transform.localPosition = new Vector3(4, 0, 20);
        return location;
    }

    static GameObject BaddiePrefab(string tag, float timeBetweenPals)
    {
        // The sphere collider is what Physics.Raycast tests, so copies of this prefab can be hit
        // by a tap.
        GameObject prefab = Make(tag, null, typeof(SphereCollider));
        prefab.tag = tag;
        prefab.AddComponent<Baddie>().timeBetweenPals = timeBetweenPals;
        // This is done last, after the tag and Baddie are set, so every copy made from the prefab
        // carries them.
        PlayerLoop.MakePrefab(prefab);
        return prefab;
    }

    static Baddie2 Baddie2Prefab(GameController2.baddieTypes type)
    {
        // The object is named after the enum value.
        GameObject prefab = Make(type.ToString(), null, typeof(SphereCollider));
        Baddie2 baddie = prefab.AddComponent<Baddie2>();
        baddie.type = type;
        PlayerLoop.MakePrefab(prefab);
        return baddie;
    }
}
