using UnityEngine;

public class CarController : MonoBehaviour {

	///player CAR SCRIPT
	
	private gamelogic gl;
	
	// Use this for initialization
	void Start () 
	{
		//reference the gamelogic script
		gl 				= GameObject.Find("gamelogic").GetComponent<gamelogic>();
	}
	
	void OnTriggerEnter2D(Collider2D other) 
	{
		// gl is unset before Start runs; only the next checkpoint counts.
		if (gl && other.gameObject == gl.track[gl.trackNext])
		{
			gl.trackStep();
		}
		
		//pickups fill the tank or the tyres and are counted for the race's statistics
		if (gl && other.gameObject == gl.collectableFuel)
		{
			gl.fuel = gl.fuelMax;
			gl.collectedFuelActual++;
			Destroy(gl.collectableFuel);
		}
		
		if (gl && other.gameObject == gl.collectableTyre)
		{
			gl.tyre = gl.tyreMax;
			gl.collectedTyreActual++;
			Destroy(gl.collectableTyre);
		}
	}
}
