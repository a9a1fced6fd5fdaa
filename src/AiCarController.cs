using UnityEngine;

public class AiCarController : MonoBehaviour {

	///ai CAR SCRIPT
	
	private gamelogic gl;
	
	public 	int 		trackActual;
	public 	int 		trackNext;
	
	public GameObject 	looker;
	public GameObject 	render;	
	
	private float 		aicarspeed;
	private float 		aiturnspeed;
	
	/// <summary>
	/// Advances to the next waypoint and wraps; with five waypoints trackNext runs 0 to 4, then
	/// back to 0.
	/// </summary>
	void trackStep () 
	{
		trackActual++;
		if (trackActual > gl.track.Length-2) 
		{
			trackActual = -1;
		}
		trackNext = trackActual +1;
	}
	
	// Use this for initialization
	void Start () 
	{
		//reference the gamelogic script
		gl 				= GameObject.Find("gamelogic").GetComponent<gamelogic>();
		
		//give the ai randomised characteristics
		//also - the higher the # of the track, the "better" the ai (it becomes faster, corners faster, etc. This is just a semi-reasonable way of replicating that.
		aiturnspeed 	= 2 + Random.Range (-0.25f, 1f) + (gl.trackID*0.1f);
		aicarspeed 		= 4 + Random.Range (-0.5f, 2f) + (gl.trackID*0.1f);
		
		//randomise the drag on the car as well
		rigidbody2D.drag	= 2 + Random.Range(-0.5f, 0.5f);
		
		//start tracking the ai along the various points placed for it
		trackActual = -1;
		// Starting at -1 makes the first step target waypoint 0.
		trackStep();
		
		//apply a randomised car colour using the textures in gamelogic's 'carTexture' array
		render.renderer.material.SetTexture("_MainTex", gl.carTexture[Random.Range(0,gl.carTexture.Length)]);
		
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (gl.ingame)
		{
			looker.transform.LookAt(gl.track[trackNext].transform);
			
			// The looker's pitch becomes the car's z heading; its yaw picks which half-circle
			// mapping applies.
			if (looker.transform.eulerAngles.y < 180)
			{
				transform.eulerAngles = new Vector3(0,0,Mathf.LerpAngle(transform.eulerAngles.z,((looker.transform.eulerAngles.x * -1)-90),Time.deltaTime*aiturnspeed));
			}
			else
			{
				transform.eulerAngles = new Vector3(0,0,Mathf.LerpAngle(transform.eulerAngles.z,(looker.transform.eulerAngles.x +90),Time.deltaTime*aiturnspeed));
			}
			
			rigidbody2D.AddForce(transform.up*aicarspeed);
		}
	}
	
	void OnTriggerEnter2D(Collider2D other) 
	{
		// Only the current target waypoint advances the chain; gl is unset before Start runs.
		if (gl && other.gameObject == gl.track[trackNext])
		{
			trackStep();
		}
	}
}
