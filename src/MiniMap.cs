/*
 * Turns the radar camera each physics step to match the head's yaw, keeping its own pitch and
 * roll.
 */
using UnityEngine;

public class MiniMap : MonoBehaviour {

	public GameObject player;
	public Camera radarCam;

	private CardboardHead head;

	// Use this for initialization
	void Start () {
		head = player.GetComponentInChildren<CardboardHead>();
	}
	
	void FixedUpdate () {
		radarCam.transform.eulerAngles = new Vector3(radarCam.transform.eulerAngles.x, head.transform.eulerAngles.y, radarCam.transform.eulerAngles.z);
	}
}
