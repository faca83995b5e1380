/// <summary>
/// Game controller - handles game logic such as spawning, waves, and user interaction
/// </summary>
using UnityEngine;
using System.Collections; //coroutines etc
using System.Collections.Generic;
using UnityEngine.UI; //ui text elements
using UnityEngine.Analytics;

namespace DorveRa
{
public class GameController : MonoBehaviour
{
	private enum baddieTypes { zombie, downerFish, newIdeaFairy, elGlitch, flyingBurger };
	private Dictionary<baddieTypes, bool> baddiesActive = new Dictionary<baddieTypes, bool> ();

	public int baddieFactor = 5; //how many baddies to spawn each wave
	public float baddieSpeed = 0.5f; //how fast they should move
	public int breatherDuration = 3; //time between waves
	public int timeBetweenSpecials = 1; //seconds between specials spawning, if there are any
	public int startWave = 1; //initial wave

	public float startXLeft = -5.0f; //where baddies start over the x axis (random between the two)
	public float startXRight = 5.0f;
	public float startYTop = 6.0f; //max y
	public float defaultStartZ = 4.0f; //all are min 4 miles away (worried some might try and spawn in the eiffel tower)

	public float finishXLeft = -2.0f; //they will aim for a random spot here to cover the plane
	public float finishXRight = 2.0f;
	public float finishYTop = 2.0f; //where specials will try and go 
	public float finishZ = -6.0f;

	public int startingHealth = 20; //plane health
	public string waveTitle = "WAVE:"; //just to change language later
	public string pauseText = "Pause"; //OMG, don't pause now, ZOMBIES!
	public string resumeText = "Resume";
	public string lastWaveTitle = "Last Wave Completed:";
	public string muteTitle = "Mute";
	public string unmuteTitle = "Unmute";

	public GameObject[] zombiePrefabs; //choose from one of these at random
	public GameObject downerFishPrefab;
	public GameObject newIdeaFairyPrefab;
	public GameObject elGlitchPrefab;
	public GameObject flyingBurgerPrefab;

	public GameObject plane; //the target

	public Text healthText;
	public Text waveText;
	public Text lastWaveText;
	public Text countDownText;
	public Text muteText;

	public Button pauseButton;
	public Button exitButton2; //from panel while paused

	public RectTransform splashScreenPanel; //when ready, panel slides towards us and vanishes
	public RectTransform deadPanel; //when player dead, display this until they restart

	public AudioClip countSound; //count down between waves
	public AudioClip goSound;
	public AudioClip deadSound; //play if player is dead

	public Text debugText; //used to print stuff on screen when releasing

	public bool doDebug; //to prevent forgetting to hide the thing where players can see it
	[HideInInspector] public bool isBetweenWaves;
	[HideInInspector] public bool isPaused;
	[HideInInspector] public int health; //for player to see
	[HideInInspector] public bool isMuted;

	private int wave; //keep track
	private int numBaddies; //ensure count is correct
	private int numZombies; //for specials, don't spawn if there aren't any zombies
	private bool splashAnimating; 
	private AudioSource sounds; //all sounds play through this one
	private Text pauseButtonText; //needs to update between pausing and resuming etc

    void Start()
    {
        sounds = GetComponent<AudioSource>();
		isMuted = false;
		wave = startWave;
		isBetweenWaves = true;
		isPaused = false;

		plane.gameObject.SetActive (false);
		countDownText.enabled = false;
		pauseButtonText = pauseButton.GetComponentInChildren<Text> ();
		exitButton2.gameObject.SetActive (false);
		splashScreenPanel.gameObject.SetActive (true);

		// Only the specials are tracked here. Zombies are counted in numZombies instead.
		baddiesActive [baddieTypes.downerFish] = false;
		baddiesActive [baddieTypes.newIdeaFairy] = false;
		baddiesActive [baddieTypes.elGlitch] = false;
		baddiesActive [baddieTypes.flyingBurger] = false;
		health = startingHealth;
		UpdateHealthDisplay ();

		waveText.text = waveTitle + ' ' + wave; //this is replicated from reset/wave next
		debugText.enabled = false;
    }

	/// <summary>
	/// The string must match one of the case labels exactly. Any other name only lowers numBaddies,
	/// and a special's flag is cleared so that another one of that type can appear.
	/// </summary>
	public void DecrementBaddieCount(string baddie) //called when a baddie goes away
	{
		numBaddies --;
		switch (baddie) { //reset special baddie availability so we don't get too many on display
		case "Zombie":
			numZombies--;
			break;
		case "DownerFish":
			baddiesActive[baddieTypes.downerFish] = false;
			break;
		case "NewIdeaFairy":
			baddiesActive[baddieTypes.newIdeaFairy] = false;
			break;
		case "ElGlitch":
			baddiesActive[baddieTypes.elGlitch] = false;
			break;
		case "FlyingBurger":
			baddiesActive[baddieTypes.flyingBurger] = false;
			break;
		}
	}

	public void Damage(int damage) //baddies might damage the player
	{
		health -= damage;
		UpdateHealthDisplay ();
	}

	public void SpawnZombieAt(Vector3 spawnPosition) //badguys might want to spawn something
	{		
		SpawnBaddie (baddieTypes.zombie, spawnPosition);
	}

	//buttons//
	public void StartGame()
	{
		// This only starts the animation while the splash is showing, so pressing the button
		// during play doesn't reset the game.
		if (splashScreenPanel.gameObject.activeSelf) {
			splashAnimating = true;
		}
	}

	public void LeaveGame()
	{
		Application.Quit ();
		Debug.Log ("goodbye!");
	}

	public void BackToSplashScreen() //a.k.a. "Abort Mission" if buddies are still living
	{
		StopAllCoroutines (); //no countdown or specials carry on behind the splash
		StartCoroutine (GoToSplashScreen ());
	}

	public void RestartGame()
	{
		ResetGame ();
	}

	public void PauseGame()
	{
		if (!isPaused) {
			isPaused = true;
			pauseButtonText.text = resumeText;
			exitButton2.gameObject.SetActive (true);
		} else { //time to go back out there! 
			isPaused = false;
			pauseButtonText.text = pauseText;
			exitButton2.gameObject.SetActive (false);
		}
	}

	public void Mute()
	{
		if (isMuted) {
			isMuted = false;
			muteText.text = muteTitle;
		} else {
			isMuted = true;
			muteText.text = unmuteTitle;
		}
	}

	/// <summary>
	/// PauseGame toggles, so calling this while already paused resumes the game.
	/// </summary>
	public void ShowDebug(string debugString) //for releases, easily turn this off
	{
		PauseGame ();
		debugText.text = debugString;
		debugText.enabled = true;
	}

    void Update() 
    {
		//user interaction
		Vector2 hitPoint = Vector2.zero;
		// Pausing blocks input and the wave and death checks here. The countdown in NextWave
		// holds until the game resumes.
		if (!isPaused) {
			// A touch takes precedence over the mouse. Only the first finger, and only on the
			// frame it lands, counts as a hit.
			if (Input.touchCount > 0) {
				Touch touch = Input.GetTouch (0);
				if (touch.phase == TouchPhase.Began) {
					hitPoint = touch.position;
				}
			} else if (Input.GetButtonDown ("Fire1")) {
				hitPoint = Input.mousePosition;
			}

			// Zero stands for "no input this frame".
			if (hitPoint != Vector2.zero) {
				Ray ray = Camera.main.ScreenPointToRay (hitPoint);
				RaycastHit hit;

				if (Physics.Raycast (ray, out hit)) {
					// Objects without a Baddie component are ignored.
					Baddie baddie = hit.transform.GetComponent<Baddie> ();
					if (baddie != null) {
						baddie.Smack (ray.direction);
					}
				}
			}

			//after interaction, check for completion of wave, or end of game
			if (health <= 0 && !isBetweenWaves) {
				StartCoroutine (GoToDeadScreen ());
			}
			if (!isBetweenWaves && numBaddies <= 0) {
				Debug.Log ("IBW: " + isBetweenWaves);
				StartCoroutine (NextWave ());
			}
		}

		if (splashAnimating) { //sippin' on monsters and a little bit of LSD. "Out of my way!"
			splashScreenPanel.Rotate (100.0f*Time.deltaTime, 100.0f*Time.deltaTime, 100.0f*Time.deltaTime);
			splashScreenPanel.Translate (0.0f, 0.0f, -100.0f * Time.deltaTime);
			// The panel moves away at 100 units per second along its local z axis. Once it passes
			// z = 10 it is hidden, and only then does the game start.
			if (splashScreenPanel.position.z < 10f) { //send out of view
				splashScreenPanel.gameObject.SetActive (false);
				splashAnimating = false;
				ResetGame (); //don't want to do this until after the animation has played
			}
		}
    }

	IEnumerator NextWave() 
	{	
		// Set first so that Update doesn't start another NextWave on the next frames while the
		// count is still zero.
		isBetweenWaves = true;
		wave++;
		waveText.text = waveTitle + ' ' + wave;
		countDownText.text = breatherDuration.ToString ();
		countDownText.enabled = true;
		int countDown = breatherDuration;
		// With breatherDuration 3 the countdown shows 3, 2 and 1, one second apart, and then plays
		// the go sound.
		while (countDown > 0) { //count down
			countDownText.text = countDown.ToString ();
			if (!isMuted && countSound != null) {//play only when ready to celebrate a new wave
				sounds.clip = countSound;
				sounds.Play ();
			}
			yield return new WaitForSeconds (1.0f);
			while (isPaused) { //hold the count until the game resumes
				yield return null;
			}
			countDown--;
		}
		if (!isMuted && goSound != null) {////play only when ready to celebrate a new wave
			sounds.clip = goSound;
			sounds.Play ();
		}
		countDownText.enabled = false;
		isBetweenWaves = false;
		SpawnBaddies (); //kick things off
	}

	IEnumerator GoToSplashScreen() //hide the game, send splash panel to origin and show it
	{
		isBetweenWaves = true; //baddies go away, and no wave or death check runs
		plane.gameObject.SetActive (false);
		deadPanel.gameObject.SetActive (false);
		splashScreenPanel.localPosition = Vector3.zero;
		splashScreenPanel.localRotation = Quaternion.identity;
		splashScreenPanel.gameObject.SetActive (true);
		yield return new WaitForSeconds (1.0f);
	}

	IEnumerator GoToDeadScreen()
	{
		if (!isMuted && deadSound != null) {//play only when not muted
			sounds.clip = deadSound;
			sounds.Play ();
		}
		// Setting this stops Update from starting this coroutine again each frame while health
		// stays at or below zero.
		isBetweenWaves = true;
		// wave still holds the wave in progress, so the wave before it is the last one completed.
		// For example, dying in wave 4 reports "Wave3".
		lastWaveText.text = (wave - 1).ToString ();
		waveText.gameObject.SetActive (false); //no need for current wave on display
		pauseButton.gameObject.SetActive (false); //don't panic the player
		plane.gameObject.SetActive (false);
		deadPanel.gameObject.SetActive (true);

		string eventName = "gameOver";
		Dictionary<string, object> parameters = new Dictionary<string, object>();
		parameters.Add("lastWave", "Wave" + lastWaveText.text);
		Analytics.CustomEvent(eventName, parameters);

		yield return new WaitForSeconds (1.0f);
	}

	void ResetGame()
	{
		wave = startWave - 1; //reset for after game over, NextWave steps up to startWave
		numBaddies = 0;
		baddiesActive [baddieTypes.downerFish] = false; //reset special baddie availability
		baddiesActive [baddieTypes.newIdeaFairy] = false;
		baddiesActive [baddieTypes.elGlitch] = false;
		baddiesActive [baddieTypes.flyingBurger] = false;
		health = startingHealth;
		UpdateHealthDisplay ();

		deadPanel.gameObject.SetActive (false);
		waveText.gameObject.SetActive (true);
		pauseButton.gameObject.SetActive (true);
		plane.gameObject.SetActive (true);

		StartCoroutine(NextWave ()); //kick off
	}

	void SpawnBaddies()
	{
		// Wave size grows linearly. For example, wave 3 with baddieFactor 5 spawns 15 zombies at
		// once.
		int toSpawn = wave * baddieFactor; //how many monsters to spawn
		for (int i = 0; i < toSpawn; i++) {
			SpawnBaddie (baddieTypes.zombie);
		}
		StartCoroutine (SpawnSpecials ()); //kick off separate process for specials
	}

	/// <summary>
	/// Each run reschedules itself after timeBetweenSpecials seconds. The chain stops for good once
	/// the game is between waves or paused, and only SpawnBaddies starts a new one, at the start of
	/// the next wave.
	/// </summary>
	IEnumerator SpawnSpecials()
	{
		if (!isBetweenWaves && !isPaused) { //in case of death etc, FTW!
			// The burger takes priority once health drops below 80% of the start. With 20 health
			// that is 15 or less, and only one burger is on screen at a time.
			if (health < startingHealth * 0.8 && baddiesActive [baddieTypes.flyingBurger] == false) {
				SpawnBaddie (baddieTypes.flyingBurger);
			} else { //only spawn if there are zombies too, specials are noisy
				if (numZombies > 0) {
					// Random.Range with ints excludes the maximum, so pick is 1, 2 or 3 and at
					// most one special is tried per tick. The wave checks hold them back: the fish
					// appears from wave 3, the fairy from wave 4 and the glitch from wave 5.
					int pick = Random.Range(1, 4);
					if (pick == 1 && baddiesActive [baddieTypes.downerFish] == false && wave > 2) {
						SpawnBaddie (baddieTypes.downerFish);
					} 
					if (pick == 2 && baddiesActive [baddieTypes.newIdeaFairy] == false && wave > 3) {
						SpawnBaddie (baddieTypes.newIdeaFairy);
					}
					if (pick == 3 && baddiesActive [baddieTypes.elGlitch] == false && wave > 4) {
						SpawnBaddie (baddieTypes.elGlitch);
					}
				}
			}
			yield return new WaitForSeconds (timeBetweenSpecials);
			StartCoroutine (SpawnSpecials ());
		} 
	}

	void SpawnBaddie(baddieTypes baddie, Vector3 spawnPosition = default(Vector3))
	{
		int changeDirection;
		GameObject baddieToSpawn = null;
		bool needLookAt = true;
		float baddieStartX = Random.Range(startXLeft, startXRight);

		float baddieStartY = 0.5f;
		float baddieStartZ = defaultStartZ;
		float baddieEndX;
		// The end X stays on the same side of centre as the start, so baddies close in from their
		// own side instead of crossing over.
		if (baddieStartX < 0) {
			baddieEndX = Random.Range(finishXLeft, 0);
		} else {
			baddieEndX = Random.Range(0, finishXRight);
		}
		float baddieEndY = baddieStartY;			

		switch(baddie) {
		case baddieTypes.zombie:
			// A spawned pal flies level at the spawner's height toward the plane.
			if (spawnPosition != default(Vector3)) {
				baddieEndY = spawnPosition.y; //if zombie is gathering news and spawning pals, they are all on same level and heading to its location
			}
			if (zombiePrefabs.Length > 0) {
				int index = Random.Range(0, zombiePrefabs.Length);
				baddieToSpawn = zombiePrefabs[index];
			}
			break;
		case  baddieTypes.downerFish:
			baddieStartY = Random.Range(1.0f, startYTop);
			baddieEndY = Random.Range(1.0f, finishYTop);
			baddieToSpawn = downerFishPrefab;				 
			baddiesActive [baddieTypes.downerFish] = true;
			break;
		case baddieTypes.newIdeaFairy:
			baddieStartY = Random.Range(1.0f, startYTop);
			baddieEndY = Random.Range(1.0f, finishYTop);
			baddieToSpawn = newIdeaFairyPrefab;
			baddiesActive [baddieTypes.newIdeaFairy] = true;
			break;
		case baddieTypes.elGlitch:
			// The integer Random.Range(-1, 1) gives only -1 or 0, so the glitch starts at the left
			// edge or the right edge, each about half the time.
			changeDirection = Random.Range (-1, 1);
			baddieStartX = (changeDirection < 0) ? startXLeft : startXRight;
			// With the defaults the depth is random between 4/2 = 2 and -6/2 = -3, so the glitch
			// appears partway along the approach.
			baddieStartZ = Random.Range (baddieStartZ / 2, finishZ / 2);
			baddieToSpawn = elGlitchPrefab;
			needLookAt = false;
			baddiesActive [baddieTypes.elGlitch] = true;
			break;
		case baddieTypes.flyingBurger:
			// Picks the left or right edge the same way as the glitch, giving -1 or 0.
			changeDirection = Random.Range (-1, 1);
			baddieStartX = (changeDirection < 0) ? startXLeft : startXRight;
			// With startYTop = 6 the burger starts between 1 and 3 high.
			baddieStartY = Random.Range (1.0f, startYTop/2);
			baddieStartZ = Random.Range (baddieStartZ / 2, finishZ / 2);
			baddieToSpawn = flyingBurgerPrefab;
			needLookAt = false;
			baddiesActive [baddieTypes.flyingBurger] = true;
			break;
		}
			
		if (baddieToSpawn != null) { //just in case no match at all, unlikely
			Vector3 baddieStartPosition;
			// A zero position means "choose one here", which is also the default argument. A
			// zombie spawned by another baddie keeps the caller's position.
			if (spawnPosition == Vector3.zero) {
				baddieStartPosition = new Vector3 (baddieStartX, baddieStartY, baddieStartZ);
			} else {
				baddieStartPosition = spawnPosition;
			}
			GameObject newBaddie = Instantiate (baddieToSpawn, baddieStartPosition, Quaternion.identity);

			if (newBaddie != null) {
				if (needLookAt) {
					Vector3 baddieEndPosition = new Vector3 (baddieEndX, baddieEndY, finishZ);
					newBaddie.transform.LookAt (baddieEndPosition); 
				}
				// The counts rise only when an object was actually created, which keeps them in
				// step with DecrementBaddieCount.
				numBaddies++;
				if (baddie == baddieTypes.zombie) {
					numZombies++;
				}
			}
		}
	}

	void UpdateHealthDisplay()
	{
		string healthString = string.Empty;
		// Shows one '+' per health point. Zero or negative health shows nothing.
		for (int i = 0; i < health; i++) {
			healthString += '+'; //simple data display
		}
		healthText.text = healthString;
	}
}
}
