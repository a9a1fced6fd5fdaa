// What the player does with a finger: touches the screen behind the car, on the side away from where it
// should go, so the car drives there: to a pickup that is out while the car runs low on what it gives,
// else to the next checkpoint. The touch leads for the car's drift and slows it near the target.
using UnityEngine;

public static class Player
{
	public static void Touch(gamelogic gl)
	{
		var target = gl.fuel < gl.fuelMax / 2 && gl.collectableFuel ? gl.collectableFuel : gl.tyre < gl.tyreMax / 2 && gl.collectableTyre ? gl.collectableTyre : gl.track[gl.trackNext];
		var away = (gl.car.transform.position - target.transform.position) * 1.5f + (Vector3)gl.car.rigidbody2D.velocity;
		away = away * (150 / away.magnitude);
		Input.touches = new[] { new Touch { position = new Vector2(Screen.width / 2 + away.x, Screen.height / 2 + away.y) } };
	}
}
