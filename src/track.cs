using UnityEngine;

public class track : MonoBehaviour {

	///TRACK SCRIPT, on each track prefab
	
	//the track's checkpoints in driving order; the ai cars use them as waypoints too
	public GameObject[] trackCh;
}
