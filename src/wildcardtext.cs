/*
 * Fades this object's TextMesh from black toward white, beginning after a random delay of up to
 * three seconds from level load.
 */
using UnityEngine;

public class wildcardtext : MonoBehaviour {

	private int colorvalue ;
	private float startdelay;
	private TextMesh t;
	
	// Use this for initialization
	void Start () {
		t						= gameObject.GetComponent<TextMesh>();
		colorvalue 				= 0;
		startdelay				= Random.Range(0f,3f);
	}
	
	void FixedUpdate () {
		if (startdelay < Time.timeSinceLevelLoad)
			{
			colorvalue	++;
			}

		// The value grows by one per physics step, so each channel reaches 1 (white) 200 steps
		// after the delay ends.
		t.color	= new Color(colorvalue/200f, colorvalue/200f, colorvalue/200f);
		
	}
}
