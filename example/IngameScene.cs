// The engine's part of the "ingame" scene: the objects the scene would hold, built in code and wired as
// the inspector would, with named blank placeholders for art and sound, and the prefabs it loads.
using UnityEngine;

public static class IngameScene
{
	/// <summary>
	/// Checkpoints per track; Build's angle step divides the circle by this count, so each
	/// checkpoint sits 45 degrees on from the last.
	/// </summary>
	public const int checkpoints = 8;

	public static void Register()
	{
		// Build runs only when the scene loads, at the start of the next Step after
		// Application.LoadLevel("ingame").
		Application.Register("ingame", Build);
	}

	static void Build()
	{
		// Tracks 0-10: a loop of checkpoints; checkpoint 0 lies just ahead of the start grid, and the
		// loop turns right from there.
		for (int id = 0; id <= 10; id++)
		{
			// Resources.Add takes each prefab it is given out of the running scene, so nothing
			// registered here is live in it.
			Resources.Add("track" + id + "deco", new GameObject("track" + id + "deco"));
			var root = new GameObject("track" + id);
			var t = root.AddComponent<track>();
			t.trackCh = new GameObject[checkpoints];
			for (int i = 0; i < checkpoints; i++)
			{
				// A circle of radius 8 round (8, 3), walked clockwise: i = 0 gives a = π and (0,
				// 3), i = 2 gives (8, 11), i = 4 gives (16, 3), i = 6 gives (8, -5).
				float a = System.MathF.PI * (1 - 2f * i / checkpoints);
				t.trackCh[i] = Part(root, "checkpoint" + i);
				t.trackCh[i].transform.position = new Vector3(8 + 8 * System.MathF.Cos(a), 3 + 8 * System.MathF.Sin(a), 0);
				// With the car's radius of 0.3, a checkpoint fires once the car's centre comes
				// within 1.8 units of it.
				t.trackCh[i].AddComponent<Collider2D>().radius = 1.5f;
			}
			// Registered after its checkpoints are parented, so they all leave the scene with the
			// root.
			Resources.Add("track" + id, root);
		}

		var ai = Car("ai");
		var driver = ai.AddComponent<AiCarController>();
		driver.looker = Part(ai, "looker");
		driver.render = Art(Part(ai, "render"));
		Resources.Add("ai", ai);

		var camera = new GameObject("Main Camera");
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioSource>();

		var car = Car("car");
		// About 2.15 units from checkpoint 0 at (0, 3), beyond the 1.8 trigger distance, so the
		// car does not start inside it.
		car.transform.position = new Vector3(-.8f, 1, 0);
		car.AddComponent<CarController>();

		var logic = new GameObject("gamelogic");
		logic.AddComponent<AudioSource>();
		var gl = logic.AddComponent<gamelogic>();
		gl.gsk = new GUISkin { name = "skin" };
		gl.car = car;
		gl.carRender = Art(Part(car, "carRender"));
		gl.tracker = new GameObject("tracker");
		gl.sema = Art(new GameObject("sema"));
		gl.semaTx = Textures("light", 4);
		gl.carTexture = Textures("car", 20);
		gl.speedIndicator = new GameObject("speedIndicator");
		gl.fuelIndicator = new GameObject("fuelIndicator");
		gl.tyreIndicator = new GameObject("tyreIndicator");
		gl.fuelDepleted = Art(new GameObject("fuelDepleted"));
		gl.tyreDepleted = Art(new GameObject("tyreDepleted"));
		gl.audios = new[] { new AudioClip { name = "321" }, new AudioClip { name = "finish" }, new AudioClip { name = "car" }, new AudioClip { name = "car_idle" } };
		gl.aiOriginal = ai;
		gl.collectableFuelOriginal = Pickup("fuel");
		gl.collectableTyreOriginal = Pickup("tyre");

		var text = new GameObject("wildcard");
		text.AddComponent<TextMesh>();
		text.AddComponent<wildcardtext>();
	}

	static GameObject Part(GameObject parent, string name)
	{
		var part = new GameObject(name);
		part.transform.parent = parent.transform;
		return part;
	}

	static GameObject Art(GameObject go)
	{
		go.AddComponent<Renderer>();
		return go;
	}

	/// <summary>
	/// Only pairs where a Rigidbody2D takes part are checked, so checkpoints and pickups, which
	/// have none, fire only against cars.
	/// </summary>
	static GameObject Car(string name)
	{
		var car = new GameObject(name);
		car.AddComponent<Rigidbody2D>();
		car.AddComponent<Collider2D>().radius = .3f;
		return car;
	}

	static GameObject Pickup(string name)
	{
		var pickup = new GameObject(name);
		pickup.AddComponent<Collider2D>().radius = .4f;
		Resources.Add(name, pickup);
		return pickup;
	}

	/// <summary>
	/// Names count from 1: Textures("light", 4) gives light1 to light4.
	/// </summary>
	static Texture2D[] Textures(string name, int count)
	{
		var textures = new Texture2D[count];
		for (int i = 0; i < count; i++)
			textures[i] = new Texture2D { name = name + (i + 1) };
		return textures;
	}
}
