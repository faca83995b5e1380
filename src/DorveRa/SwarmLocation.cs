/*
 * A place for the player: its menu sign, enemy spawn points and access count.
 */
using UnityEngine;

namespace DorveRa
{
	public class SwarmLocation : MonoBehaviour {

		public GameObject sign;
		public GameObject [] spawnPoints;
		public int numAccessPoints;
	}
}
