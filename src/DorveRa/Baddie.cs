/// <summary>
/// A baddie of the plane game: flies along its heading toward the plane, may spawn pals, and goes
/// away when smacked, when it reaches the plane, or when the wave or the game ends.
/// </summary>
using UnityEngine;

namespace DorveRa
{
public class Baddie : MonoBehaviour
{
	public int damage = 1; //taken from the plane when this one gets through
	public float timeBetweenPals = 0; //seconds between spawning pals, 0 for none

	private GameController controller;
	private float palTimer;
	private bool isGone; //DecrementBaddieCount must be called only once

	void Start()
	{
		controller = FindObjectOfType<GameController> ();
	}

	void Update()
	{
		if (controller.isBetweenWaves || controller.health <= 0) {
			GoAway ();
			return;
		}
		if (controller.isPaused) {
			return;
		}

		// SpawnBaddie points each baddie at its target, so it only has to fly straight ahead.
		transform.position = transform.position + transform.forward * (controller.baddieSpeed * Time.deltaTime);

		if (timeBetweenPals > 0) {
			palTimer += Time.deltaTime;
			if (palTimer >= timeBetweenPals) {
				palTimer = 0;
				controller.SpawnZombieAt (transform.position);
			}
		}

		if (transform.position.z <= controller.finishZ) { //got through to the plane
			controller.Damage (damage);
			GoAway ();
		}
	}

	public void Smack(Vector3 direction)
	{
		GoAway ();
	}

	void GoAway()
	{
		if (!isGone) {
			isGone = true;
			controller.DecrementBaddieCount (tag);
			Destroy (gameObject);
		}
	}
}
}
