/*
 * Runs the game from menus through levels, waves and end screens, and turns taps into hits on
 * enemies. Start finds the menu panels by name, places the player at a default location and shows
 * the main menu. StartLevel picks a location from the level number, resets counters and health,
 * and starts the NextWave coroutine. After each countdown, SpawnBaddies creates minions directly
 * and starts a repeating SpawnSpecial coroutine for every other prefab type, while numBaddies and
 * baddiesActive count live enemies. Update casts rays from taps, starts the next wave when no
 * enemies remain and shows the defeat screen once health reaches zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace DorveRa
{
    public class GameController2 : MonoBehaviour
    {

        /// <summary>
        /// Enemy categories: SpawnBaddie uses them to choose spawn height, and SpawnSpecial uses
        /// them to allow a special type only while none of it is alive.
        /// </summary>
        public enum baddieTypes
        {
            minion = 0,
            flying = 1,
            vehicle = 2,
            flyingHealth = 3
        }

        /// <summary>
        /// View modes: casual turns the view by touch drags, surround follows the gyroscope during
        /// play without split view, and vr also enables Cardboard's VR mode and the reticle.
        /// </summary>
        enum modes
        {
            casual = 0,
            surround = 1,
            vr = 2
        }

        [HideInInspector]
        public bool isBetweenWaves;
        [HideInInspector]
        public bool isPaused;
        [HideInInspector]
        public int health;
        [HideInInspector]
        public bool isMuted;

        /// <summary>
        /// Wave counter value before the first wave; NextWave increments it before use, so 0 makes
        /// the first wave number 1, which has no countdown.
        /// </summary>
        public int startWave;
        /// <summary>
        /// Waves to survive; once the counter passes this, the success screen is shown.
        /// </summary>
        public int numWaves = 5;
        /// <summary>
        /// Minions per wave number for each minion prefab; with 5, wave 3 spawns 15.
        /// </summary>
        public int baddieFactor = 5;

        public float baddieSpeed = 0.5f;

        /// <summary>
        /// Seconds of countdown before every wave after the first, with one count sound per second.
        /// </summary>
        public int breatherDuration = 3;
        /// <summary>
        /// Seconds between SpawnSpecial attempts.
        /// </summary>
        public int timeBetweenSpecials = 1;

        /// <summary>
        /// Half-width of the square around a spawn point inside which enemies are placed at random
        /// on x and z.
        /// </summary>
        public float spawnRandDist = 5f;
        /// <summary>
        /// Converts touch drag pixels into degrees of head rotation in casual mode.
        /// </summary>
        public float casualMovementDamper = 0.66f;

        /// <summary>
        /// Upper bound of the random spawn height for flying types; the lower bound is 2.
        /// </summary>
        public float startYTop = 4f;

        public GameObject player;
        public Baddie2[] baddiePrefabs;
        public Baddie2[] flyingHealthPrefab;

        public Text healthText;
        public Text muteText;
        public Text levelText;

        public string muteString = "MUTE";
        public string unmuteString = "UNMUTE";

		public Camera radarCamera;

		public RectTransform healthBar;
        public RectTransform miniMap;

        public RectTransform leftDamage;
        public RectTransform rightDamage;

		public Button endPanelNextBtn;

		public GameObject menus;

		/// <summary>
		/// Location pools for groups 1 to 4; StartLevel picks at random from the pool for the
		/// level's group, and Start places the player at the first entry of group 4.
		/// </summary>
		public SwarmLocation [] swarmLocations1;
		public SwarmLocation [] swarmLocations2;
		public SwarmLocation [] swarmLocations3;
		public SwarmLocation [] swarmLocations4;

		public RectTransform picture;
		public RectTransform camPicture;

		public AudioSource musicSource;
		public AudioSource ambianceSource;

        public AudioClip menuMusic;
        public AudioClip gameMusic;
        public AudioClip countSound;
        public AudioClip goSound;
        public AudioClip deadSound;
        public AudioClip survivedSound;

        public Text debugText;
        public bool doDebug;

        public int startingHealth = 20;

        /// <summary>
        /// Live enemy count per type, zeroed for every type in Start and StartLevel; SpawnBaddie
        /// raises it, DecrementBaddieCount lowers it, and SpawnSpecial reads it.
        /// </summary>
        public Dictionary<baddieTypes, int> baddiesActive = new Dictionary<baddieTypes, int>();

        /// <summary>
        /// Index of the highest prefab in baddiePrefabs used by SpawnBaddies, set to level / 6 by
        /// integer division; levels 1 to 5 give 0, levels 6 to 11 give 1.
        /// </summary>
        private int stage;

        private int level;
        private int wave;
        /// <summary>
        /// Total live enemies; when it falls to zero or below during a wave, Update starts the next
        /// wave.
        /// </summary>
        private int numBaddies;
        /// <summary>
        /// Highest level NextLevel reaches, four per prefab, so 4 prefabs allow 16 levels.
        /// </summary>
        private int maxLevels;

        private baddieTypes[] allBaddieTypes;

        /// <summary>
        /// While true, Update slides the main panel's lower anchor up each frame until it reaches
        /// 0.7.
        /// </summary>
        private bool mainAnimatingUp;

        private AudioSource sounds;
        private AudioSource music;
        private AudioSource ambiance;

        private RectTransform mainPanel;
        private RectTransform settingsPanel;
        private RectTransform gamePanel;
        private RectTransform pausedPanel;
        private RectTransform successPanel;
        private RectTransform endPanel;
        private RectTransform introPanel;
        /// <summary>
        /// Filled in Start from "Stage Panel 1" to "Stage Panel 7" into indexes 0 to 6; HideMenus
        /// expects every slot to be filled.
        /// </summary>
        private RectTransform[] stagePanels = new RectTransform[7];

        private SwarmLocation playerLocation;

        private WebCamTexture camTexture;
        private WebCamDevice webcam;
        /// <summary>
        /// True only when a front-facing camera was found; every use of camTexture checks it first.
        /// </summary>
        private bool isWebcamAvailable;

        private modes mode;
        private CardboardHead head;
        private Cardboard playerScript;

        private CardboardReticle reticle;

        // Use this for initialization
        void Start()
        {
            // Without includeInactive, only active children are returned, so every panel must be
            // active in the scene when Start runs or its field stays null.
            RectTransform[] panels = menus.GetComponentsInChildren<RectTransform>();

            foreach (RectTransform panel in panels)
            {
                switch (panel.name)
                {
                    case "Main Panel":
                        mainPanel = panel;

                        break;

                    case "Settings Panel":
                        settingsPanel = panel;

                        break;

                    case "Game Panel":
                        gamePanel = panel;

                        break;

                    case "Game Panel Paused":
                        pausedPanel = panel;

                        break;

                    case "End Panel Success":
                        successPanel = panel;

                        break;

                    case "End Panel Overwhelmed":
                        endPanel = panel;

                        break;

                    case "Stage Panel 1":
                        stagePanels[0] = panel;
                        break;

                    case "Stage Panel 2":
                        stagePanels[1] = panel;
                        break;

                    case "Stage Panel 3":
                        stagePanels[2] = panel;
                        break;

                    case "Stage Panel 4":
                        stagePanels[3] = panel;
                        break;

                    case "Stage Panel 5":
                        stagePanels[4] = panel;
                        break;

                    case "Stage Panel 6":
                        stagePanels[5] = panel;
                        break;

                    case "Stage Panel 7":
                        stagePanels[6] = panel;
                        break;

                    case "Intro Panel":
                        introPanel = panel;

                        break;
                }

            }

            maxLevels = baddiePrefabs.Length * 4;

            sounds = GetComponent<AudioSource>();
            music = musicSource.GetComponent<AudioSource>();
            ambiance = ambianceSource.GetComponent<AudioSource>();

            isMuted = false;

            reticle = player.GetComponentInChildren<CardboardReticle>();
            playerScript = player.GetComponent<Cardboard>();

            head = player.GetComponentInChildren<CardboardHead>();
            // set trackRotation, do not override in inspector
            if (head != null)
            {
                head.trackRotation = false;
            }
            else
            {
                Debug.Log("No head!");
            }

            leftDamage.gameObject.SetActive(false);
            rightDamage.gameObject.SetActive(false);

            wave = startWave;
            isBetweenWaves = true;
            isPaused = false;

            // Sets playerLocation, which setSurroundMode at the end of Start needs when it turns
            // the head toward the location.
            MovePlayer(swarmLocations4[0]);

            HideMenus();

            mainPanel.gameObject.SetActive(true);
            healthText.gameObject.SetActive(true);

            // GetValues returns an array of the enum type, so the cast yields all four types in
            // value order.
            allBaddieTypes = System.Enum.GetValues(typeof(baddieTypes)) as baddieTypes[];

            for (int i = 0; i < allBaddieTypes.Length; i++)
            {
                baddiesActive[allBaddieTypes[i]] = 0;
            }

            numBaddies = 0;

            debugText.enabled = false;

            isWebcamAvailable = false;
            // Takes the first front-facing camera found and stops looking.
            foreach (WebCamDevice device in WebCamTexture.devices)
            {
                if (device.isFrontFacing)
                {
                    Debug.Log(device.name);
                    webcam = device;
                    isWebcamAvailable = true;

                    break;
                }
            }

            if (isWebcamAvailable)
            {
                // The texture is created here but not played; Update starts it once health is low.
                camTexture = new WebCamTexture();
                camTexture.deviceName = webcam.name;

                // Shows the live webcam feed on camPicture's Image through its material.
                Image renderer = camPicture.GetComponent<Image>();
                renderer.material.mainTexture = camTexture;
            }

            // Starts in surround mode, which also brings up the main screen through
            // BackToMainScreen.
            setSurroundMode();
        }

        /// <summary>
        /// Lowers both the total and the baddie's type count; once the total reaches zero during a
        /// wave, Update starts the next wave.
        /// </summary>
        public void DecrementBaddieCount(Baddie2 baddie)
        {
            numBaddies--;
            baddiesActive[baddie.type]--;
        }

        /// <summary>
        /// Health may drop below zero; Update shows the defeat screen once it is zero or less.
        /// </summary>
        public void Damage(int damage, Vector3 baddiePosition)
        {
            health -= damage;

            UpdateHealthDisplay();
        }

        /// <summary>
        /// Goes through SpawnBaddie, so the random offset, spawn height and both counters apply
        /// here too.
        /// </summary>
        public void SpawnMinionAt(Baddie2 minion, Vector3 spawnPosition)
        {
            SpawnBaddie(minion, spawnPosition);
        }

        /// <summary>
        /// Chooses a random location in the level's group, resets wave, counts and health, shows
        /// the game panel, starts the audio and then begins the first wave.
        /// </summary>
        public void StartLevel(int thisLevel)
        {
            level = thisLevel;

            isPaused = false;

            // Only a negative level matches no case; for level 0 or above, locationGroup is 1 to 4
            // and one case replaces this default.
            SwarmLocation location = playerLocation;

            // Levels cycle through the four groups: 1, 2 and 3 map to themselves and multiples of
            // 4 map to group 4, so level 8 uses swarmLocations4 and level 9 uses swarmLocations1.
            int locationGroup = level % 4;
            if (locationGroup == 0)
            {
                locationGroup = 4;
            }

            switch (locationGroup)
            {

                case 1:

                    location = swarmLocations1[Random.Range(0, swarmLocations1.Length)];
                    break;

                case 2:

                    location = swarmLocations2[Random.Range(0, swarmLocations2.Length)];
                    break;

                case 3:

                    location = swarmLocations3[Random.Range(0, swarmLocations3.Length)];

                    break;

                case 4:

                    location = swarmLocations4[Random.Range(0, swarmLocations4.Length)];

                    break;
            }

            stage = level/6;
            // Stores the group number on the chosen location as its access point count;
            // SpawnBaddies reads it back through playerLocation.
            location.numAccessPoints = locationGroup;

            MovePlayer(location);

            // NextWave increments the counter before use, so the first wave becomes startWave + 1.
            wave = startWave;

            for (int i = 0; i < allBaddieTypes.Length; i++)
            {
                baddiesActive[allBaddieTypes[i]] = 0;
            }

            HideMenus();

            numBaddies = 0;

            health = startingHealth;
            UpdateHealthDisplay();

            healthBar.gameObject.SetActive(true);
            miniMap.gameObject.SetActive(true);

            levelText.text = "LEVEL " + level;

            gamePanel.gameObject.SetActive(true);
            // reengage the gyroscope
            if (mode != modes.casual)
            {
                head.trackRotation = true;
            }

            if (!isMuted && gameMusic != null && music != null)
            {
                Debug.Log("game music");
                music.clip = gameMusic;
                music.Play();

                Debug.Log(music.gameObject.name);
            }

            if (!isMuted && ambiance != null)
            {
                Debug.Log("ambiance");
                ambiance.Play();
            }

            // NextWave keeps isBetweenWaves set until spawning is done, so Update does not start
            // another wave meanwhile.
            StartCoroutine(NextWave());
        }

        public void LeaveGame()
        {
            // Application.Quit has no effect in the Unity editor, so only the log shows there.
            Application.Quit();
            Debug.Log("goodbye!");
        }

        /// <summary>
        /// Each mode setter records the mode, sets head tracking, Cardboard's VR mode and the
        /// reticle for it, then returns to the main screen.
        /// </summary>
        public void setCasualMode()
        {
            SetMode(modes.casual);

            head.trackRotation = false;
            playerScript.VRModeEnabled = false;
            reticle.gameObject.SetActive(false);

            BackToMainScreen();
        }

        public void setSurroundMode()
        {
            SetMode(modes.surround);

            head.trackRotation = false;
            playerScript.VRModeEnabled = false;
            reticle.gameObject.SetActive(false);

            BackToMainScreen();
        }

        public void setVRMode()
        {
            SetMode(modes.vr);

            head.trackRotation = true;
            playerScript.VRModeEnabled = true;
            reticle.gameObject.SetActive(true);


            BackToMainScreen();
        }

        private void SetMode(modes newMode)
        {
            mode = newMode;
        }

        public void ShowSettingsMenu()
        {
            HideMenus();

            settingsPanel.gameObject.SetActive(true);
        }

        /// <summary>
        /// newStage is an index from 0 to 6 into stagePanels.
        /// </summary>
        public void ShowStageMenu(int newStage)
        {
            HideMenus();

            stagePanels[newStage].gameObject.SetActive(true);
        }

        public void ShowIntroMenu()
        {
            HideMenus();

            introPanel.gameObject.SetActive(true);
        }

        public void BackToMainScreen()
        {
            // No countdown or spawner of the level carries on behind the menu.
            StopAllCoroutines();
            StartCoroutine(GoToMainScreen());
        }

        public void NextLevel()
        {
            // Capped at maxLevels, so the last level replays itself; with maxLevels 16, finishing
            // level 16 calls StartLevel(16).
            StartLevel(System.Math.Min(level + 1, maxLevels));
        }

        public void RestartLevel()
        {
            StartLevel(level);
        }

        /// <summary>
        /// Toggles pause. Pausing swaps in the paused panel, freezes head tracking in surround
        /// mode, and pauses any audio that is playing; resuming reverses each of these steps.
        /// </summary>
        public void PauseGame()
        {
            if (!isPaused)
            {
                isPaused = !isPaused;

                pausedPanel.gameObject.SetActive(true);
                gamePanel.gameObject.SetActive(false);

                if (mode == modes.surround)
                {
                    head.trackRotation = false;
                    // Pitch -15 tilts the view upward and keeps the location's yaw and roll;
                    // MovePlayer and GoToMainScreen use the same pose.
                    head.transform.eulerAngles = new Vector3(-15f, playerLocation.transform.eulerAngles.y, playerLocation.transform.eulerAngles.z);
                }

                // Audio is paused and resumed only when not muted, matching StartLevel, which
                // starts audio only when not muted.
                if (!isMuted && music != null && music.isPlaying)
                {
                    music.Pause();
                }

                if (!isMuted && ambiance != null && ambiance.isPlaying)
                {
                    ambiance.Pause();
                }
            }
            else
            {
                isPaused = !isPaused;

                gamePanel.gameObject.SetActive(true);
                pausedPanel.gameObject.SetActive(false);

                if (mode == modes.surround)
                {
                    head.trackRotation = true;
                }

                if (!isMuted && music != null && !music.isPlaying)
                {
                    music.Play();
                }

                if (!isMuted && ambiance != null && !ambiance.isPlaying)
                {
                    ambiance.Play();
                }
            }
        }

        /// <summary>
        /// Sets the button text to the action it now offers: MUTE while sound is on, UNMUTE while
        /// it is off. This only affects later playback decisions and stops nothing that is already
        /// playing.
        /// </summary>
        public void Mute()
        {
            if (isMuted)
            {
                isMuted = false;
                muteText.text = muteString;
            }
            else
            {
                isMuted = true;
                muteText.text = unmuteString;
            }
        }

        public void ShowDebug(string debugString)
        {

            // PauseGame toggles, so calling this while already paused resumes the game and shows
            // the text.
            PauseGame();

            debugText.text = debugString;
            debugText.enabled = true;
        }

        // Update is called once per frame
        void Update()
        {

            // Taps, defeat and wave progress are handled only while not paused; the main panel
            // animation and Escape are handled in every frame.
            if (!isPaused)
            {
                // Vector2.zero means no tap this frame, so a tap exactly at the bottom-left screen
                // pixel is ignored.
                Vector2 coordinates = Vector2.zero;

                if (Input.touchCount > 0)
                {
                    Touch touch = Input.GetTouch(0);

                    // Only the first touch is used, and only its first frame counts as a tap; in
                    // casual mode, later frames of the same touch drag the view instead.
                    if (touch.phase == TouchPhase.Began)
                    {
                        coordinates = touch.position;
                    }
                    else if (mode == modes.casual)
                    {
                        if (touch.phase == TouchPhase.Moved)
                        {
                            Vector2 mov = Input.GetTouch(0).deltaPosition;
                            // A squared length above 4 means a move of more than 2 pixels this
                            // frame, which filters out jitter.
                            if (mov.sqrMagnitude > 4)
                            {

                                // Dragging up lowers the x angle and tilts the view up, and
                                // dragging right turns it right; with the damper at 0.66, a 10
                                // pixel drag to the right adds 6.6 degrees of yaw.
                                float xMov = head.transform.eulerAngles.x - mov.y * casualMovementDamper;
                                float yMov = head.transform.eulerAngles.y + mov.x * casualMovementDamper;

                                head.transform.eulerAngles = new Vector3(xMov, yMov, 0);
                            }
                        }
                    }
                }
                else if (Input.GetButtonDown("Fire1"))
                {
                    // Mouse clicks act as taps when there are no touches.
                    coordinates = Input.mousePosition;
                }

                if (coordinates != Vector2.zero)
                {
                    // Casts from the main camera through the tap point; only a Baddie2 on the
                    // first collider hit gets Tap, so anything in front of it blocks the hit.
                    Ray theRay = Camera.main.ScreenPointToRay(coordinates);

                    RaycastHit hit;

                    if (Physics.Raycast(theRay, out hit))
                    {
                        Baddie2 hitBaddie = hit.transform.GetComponent<Baddie2>();

                        if (hitBaddie != null)
                        {
                            hitBaddie.Tap();
                        }
                    }
                }

                // The camera starts early at 5 health in play so frames are ready when the
                // snapshot is taken on defeat.
                if (health <= 5 && !isBetweenWaves && isWebcamAvailable)
                {
                    camTexture.Play();
                }

                // GoToEndScreen sets isBetweenWaves before its first yield, so only one defeat
                // screen and one snapshot start, in the first frame that health is zero or less.
                if (health <= 0)
                {
                    if(!isBetweenWaves)
					{
                        if(isWebcamAvailable)
                        {
                            StartCoroutine(TakePicture());
                        }
                        StartCoroutine(GoToEndScreen(false));
                    }
                }

                // NextWave sets isBetweenWaves at once, so this starts a single coroutine rather
                // than one per frame.
                if (!isBetweenWaves && numBaddies <= 0)
                {
                    StartCoroutine(NextWave());
                }
            }

            if (mainAnimatingUp)
            {
                // Raises the anchor by 2 per second, so going from 0 to 0.7 takes about 0.35
                // seconds.
                float mainAnchorY = mainPanel.anchorMin.y + 2 * Time.deltaTime;
                mainPanel.anchorMin = new Vector2(0, mainAnchorY);

                if (mainPanel.anchorMin.y >= 0.7f)
                {
                    mainPanel.gameObject.SetActive(false);

                    gamePanel.gameObject.SetActive(true);

                    mainAnimatingUp = false;
                }
            }

            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape quits from the main menu; anywhere else it pauses first and then goes to
                // the main menu. Pausing keeps isPaused true, so the health of 0 set by
                // GoToMainScreen is not treated as a defeat by Update.
                if (mainPanel.gameObject.activeSelf)
                {
                    LeaveGame();
                }
                else
                {
                    if (!isPaused)
                    {
                        PauseGame();
                    }
                    BackToMainScreen();
                }
            }
        }

        /// <summary>
        /// Turns off every panel, plus the health bar and minimap; callers then turn on the one
        /// they need. A null panel field makes this throw, so Start must have found every panel.
        /// </summary>
        void HideMenus()
        {
            healthBar.gameObject.SetActive(false);
            miniMap.gameObject.SetActive(false);

            endPanel.gameObject.SetActive(false);
            successPanel.gameObject.SetActive(false);
            mainPanel.gameObject.SetActive(false);
            settingsPanel.gameObject.SetActive(false);

            foreach (RectTransform panel in stagePanels)
            {
                panel.gameObject.SetActive(false);
            }

            gamePanel.gameObject.SetActive(false);
            pausedPanel.gameObject.SetActive(false);
            introPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Ends the level with success once the counter passes numWaves; otherwise it counts down
        /// (except for wave 1), plays the go sound, clears isBetweenWaves and spawns.
        /// </summary>
        IEnumerator NextWave()
        {
            // Set first so Update stops starting new waves while this one is being prepared.
            isBetweenWaves = true;

            wave++;
            // With numWaves 5, clearing wave 5 makes the counter 6 and shows the success screen.
            if (wave > numWaves)
            {
                StartCoroutine(GoToEndScreen(true));
                yield break;
            }

            if (wave != 1)
            {

                int countdown = breatherDuration;

                while (countdown > 0)
                {
                    if (!isMuted && countSound != null)
                    {
                        sounds.clip = countSound;
                        sounds.Play();
                    }

                    yield return new WaitForSeconds(1f);
                    // The count holds while the game is paused.
                    while (isPaused)
                    {
                        yield return null;
                    }
                    countdown--;
                }
            }

            if (!isMuted && goSound != null)
            {
                sounds.clip = goSound;
                sounds.Play();
            }

            isBetweenWaves = false;

            SpawnBaddies();
        }

        /// <summary>
        /// Shows only the main panel with its pose reset, zeroes health, turns the head toward the
        /// location and stops the webcam.
        /// </summary>
        IEnumerator GoToMainScreen()
        {
            HideMenus();

            health = 0;

            mainPanel.localPosition = Vector3.zero;
            mainPanel.localRotation = Quaternion.identity;

            mainPanel.gameObject.SetActive(true);
            introPanel.localPosition = Vector3.zero;

            head.transform.eulerAngles = new Vector3(-15f, playerLocation.transform.eulerAngles.y, playerLocation.transform.eulerAngles.z);

            if (isWebcamAvailable)
            {
                camTexture.Stop();
            }

            yield return new WaitForSeconds(1f);
        }

        /// <summary>
        /// Shows the success or defeat panel and plays the matching sound; in surround mode it
        /// freezes the head and pitches it to -22 degrees.
        /// </summary>
        IEnumerator GoToEndScreen(bool survived)
        {
            // Set before the first yield, so Update does not start this again on later frames or
            // start new waves, and running SpawnSpecial loops end at their next check.
            isBetweenWaves = true;

            // While muted, this neither plays nor stops any sound.
            if (!isMuted)
            {
                if (survived && survivedSound != null)
                {
                    sounds.clip = survivedSound;
                    sounds.Play();
                }
                else if (deadSound != null)
                {
                    sounds.clip = deadSound;
                    sounds.Play();
                }

                if (music != null && music.isPlaying)
                {
                    music.Stop();
                }

                if (ambiance != null && ambiance.isPlaying)
                {
                    ambiance.Stop();
                }
            }

            HideMenus();
            if (survived)
            {
                successPanel.gameObject.SetActive(true);
            }
            else
            {
                endPanel.gameObject.SetActive(true);
            }

            if (mode == modes.surround)
            {

                head.trackRotation = false;
                head.transform.eulerAngles = new Vector3(-22f, playerLocation.transform.eulerAngles.y, playerLocation.transform.eulerAngles.z);
            }

            yield return new WaitForSeconds(1f);

            // By now the defeat snapshot is taken.
            if (isWebcamAvailable)
            {
                camTexture.Stop();
            }
        }

        /// <summary>
        /// Places the player at a location and aligns what depends on it: the head pose, the menus
        /// fixed at an offset on the location's sign, and the radar camera above it with the
        /// location's yaw. It sets playerLocation, which spawning and later pose resets read.
        /// </summary>
        void MovePlayer(SwarmLocation location)
        {
            playerLocation = location;

            player.transform.position = playerLocation.transform.position;
            player.transform.rotation = playerLocation.transform.rotation;

            head.transform.eulerAngles = new Vector3(-15f, playerLocation.transform.eulerAngles.y, playerLocation.transform.eulerAngles.z);

            menus.transform.SetParent(playerLocation.sign.transform);
            menus.transform.localPosition = new Vector3(0.14f, 0f, -1.36f);
            menus.transform.localRotation = Quaternion.identity;

            // The radar camera keeps its own height and pitch; only x, z and yaw change.
            radarCamera.transform.position = new Vector3(playerLocation.transform.position.x, radarCamera.transform.position.y, playerLocation.transform.position.z);
            radarCamera.transform.eulerAngles = new Vector3(radarCamera.transform.eulerAngles.x, playerLocation.transform.eulerAngles.y, radarCamera.transform.eulerAngles.z);
        }

        /// <summary>
        /// Spawns prefabs 0 to stage from baddiePrefabs: each minion prefab places wave ×
        /// baddieFactor minions at random spawn points, and each other type gets one SpawnSpecial
        /// loop at a single random spawn point.
        /// </summary>
        void SpawnBaddies()
        {
            SwarmLocation location = playerLocation;

            // Wave 2 with a factor of 5 gives 10 minions per minion prefab.
            int thisNumBaddies = wave * baddieFactor;

            // Spawning is skipped only when all three hold: one access point (levels 1, 5, 9 and
            // so on), a wave counter of 0, and a stage above 0.
            if (!(location.numAccessPoints == 1 && wave == 0 && stage != 0))
            {
                // The loop runs up to stage inclusive, so stage 1 uses the first two prefabs, and
                // baddiePrefabs needs at least stage + 1 entries.
                for (int iPrefab = 0; iPrefab <= stage; iPrefab++)
                {
                    Baddie2 baddiePrefab = baddiePrefabs[iPrefab];
                    switch (baddiePrefab.type)
                    {
                        case baddieTypes.minion:

                            for (int i = 0; i < thisNumBaddies; i++)
                            {
                                int spawnPoint = Random.Range(0, location.spawnPoints.Length);

                                GameObject spawnObject = location.spawnPoints[spawnPoint];
                                Vector3 spawnPosition = spawnObject.transform.position;
                                SpawnBaddie(baddiePrefab, spawnPosition);
                            }

                            break;

                        default:

                             GameObject specialSpawnObject = location.spawnPoints[Random.Range(0, location.spawnPoints.Length)];
                             Vector3 specialSpawnPosition = specialSpawnObject.transform.position;
                             StartCoroutine(SpawnSpecial(baddiePrefab, specialSpawnPosition));

                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Each round adds this type only if at least one minion is alive and none of this type is.
        /// The loop ends for good the first time it runs between waves or while paused, because it
        /// restarts itself only inside the check.
        /// </summary>
        IEnumerator SpawnSpecial(Baddie2 baddie, Vector3 spawnPosition)
        {
            if(!isBetweenWaves && !isPaused)
            {
                if (baddiesActive[baddieTypes.minion] > 0)
                {
                    if (baddiesActive[baddie.type] < 1)
                    {

                        SpawnBaddie(baddie, spawnPosition);
                    }
                }

                yield return new WaitForSeconds(timeBetweenSpecials);
                // Each round starts a fresh coroutine instead of looping in place.
                StartCoroutine(SpawnSpecial(baddie, spawnPosition));
            }
        }

        /// <summary>
        /// Creates one enemy within spawnRandDist of the point on x and z and counts it; with
        /// spawnRandDist 5 and a point at x 10, x lands between 5 and 15. Ground types stay at
        /// height 0.5, flying types get a random height from 2 to startYTop, and the point's own y
        /// is ignored.
        /// </summary>
        void SpawnBaddie(Baddie2 baddie, Vector3 spawnPosition = new Vector3())
        {

            float randomX = Random.Range(-spawnRandDist, spawnRandDist);
            float randomZ = Random.Range(-spawnRandDist, spawnRandDist);

            float spawnX = spawnPosition.x + randomX;
            float spawnZ = spawnPosition.z + randomZ;

            float spawnY = .5f;

            switch (baddie.type)
            {
                case baddieTypes.minion:

                    break;

                case baddieTypes.flying:

                    spawnY = Random.Range(2f, startYTop);

                    break;

                case baddieTypes.vehicle:

                    break;

                case baddieTypes.flyingHealth:

                    spawnY = Random.Range(2f, startYTop);

                    break;
            }

            if (baddie != null)
            {
                Vector3 position = new Vector3(spawnX, spawnY, spawnZ);
                Baddie2 baddieObject = Instantiate(baddie, position, Quaternion.identity);

                if (baddieObject != null)
                {
                    // Both counts rise together, and DecrementBaddieCount lowers them together.
                    numBaddies++;

                    baddiesActive[baddie.type]++;
                }
            }
        }

        /// <summary>
        /// Builds one '+' per point, so health 3 shows "+++" and zero or negative health shows an
        /// empty string.
        /// </summary>
        void UpdateHealthDisplay()
        {
            string lifeString = string.Empty;

            for (int i = 0; i < health; i++)
            {
                lifeString += '+';
            }

            healthText.text = lifeString;
        }

        void flashDamage(Vector3 damagePosition)
        {
        }

        /// <summary>
        /// Copies the current webcam frame into a new texture and sprite and shows it in picture's
        /// Image. It runs alongside GoToEndScreen, which stops the camera only a second later.
        /// </summary>
        IEnumerator TakePicture()
        {
            yield return new WaitForEndOfFrame();

            Texture2D pic = new Texture2D(camTexture.width, camTexture.height);
            pic.SetPixels(camTexture.GetPixels());
            pic.Apply();

            // The rect covers the whole texture and the pivot centers the sprite.
            Sprite picSprite = Sprite.Create(pic, new Rect(0f, 0f, pic.width, pic.height), new Vector2(0.5f, 0.5f));

            Image pictureImage = picture.GetComponent<Image>();
            if (pictureImage.sprite != null)
            {
                // The last snapshot is not freed on its own.
                Destroy(pictureImage.sprite.texture);
                Destroy(pictureImage.sprite);
            }
            pictureImage.sprite = picSprite;
        }
    }
}
