/*
 * Drives the "ingame" scene of a Unity-style engine one frame at a time and checks the countdown,
 * driving, laps, unlocks, rewards, wear, pickups, opponents, leaderboard reports and navigation.
 * Every test begins with Scene, which resets the shared static engine state and loads the scene
 * with a chosen track. The other helpers then advance frames with Application.Step, hold touches
 * relative to the screen centre, teleport cars onto checkpoints and read the finish panel from
 * GUI.drawn. After a Restart the scene is rebuilt, so tests call Logic again to reach the new
 * gamelogic.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Soomla.Store;
using UnityEngine;
using Xunit;

// The engine's state is static, as Unity's is.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
	// A fresh "ingame" scene with empty prefs; the track and the unlocked tracks are stored as the menu would.
	static gamelogic Scene(int trackID = 0, int unlocked = 0)
	{
		// Prefs, reports, sign-in and touches are static and would otherwise leak from the
		// previous test.
		PlayerPrefs.DeleteAll();
		Social.reports.Clear();
		Social.localUser.authenticated = false;
		Input.touches = new Touch[0];
		// A fixed seed keeps random outcomes, such as the car-or-credits reward, the same on every
		// run.
		Random.seed = 7;
		IngameScene.Register();
		Application.LoadLevel("ingame");
		Application.Step();
		// The prefs are written after the first load, so only the second load can read this track
		// and unlock level.
		EncryptedPlayerPrefs.SetInt("trackID", trackID);
		EncryptedPlayerPrefs.SetInt("trackMaxUnlocked", unlocked);
		Application.LoadLevel("ingame");
		Application.Step();
		return Logic();
	}

	/// <summary>
	/// The object is looked up by name on each call because a reload replaces it.
	/// </summary>
	static gamelogic Logic() { return GameObject.Find("gamelogic").GetComponent<gamelogic>(); }

	static void Steps(int frames)
	{
		for (int i = 0; i < frames; i++)
			Application.Step();
	}

	// The race starts past 4 s; one more frame drives.
	static void Countdown() { Steps(202); }

	/// <summary>
	/// The touch stays in Input.touches until replaced, so it acts as a held finger across the
	/// following frames.
	/// </summary>
	static void Touch(float x, float y) { Input.touches = new[] { new Touch { position = new Vector2(Screen.width / 2 + x, Screen.height / 2 + y) } }; }

	/// <summary>
	/// The one frame after the teleport lets the game see the car at that position.
	/// </summary>
	static void Pass(GameObject car, GameObject at)
	{
		car.transform.position = at.transform.position;
		Application.Step();
	}

	static void Finish(gamelogic gl)
	{
		// The bound of 100 passes ends the loop even if the race never reports that it is over.
		for (int i = 0; i < 100 && !gl.gameIsOver; i++)
			Pass(gl.car, gl.track[gl.trackNext]);
	}

	/// <summary>
	/// Null when no finish panel has been drawn.
	/// </summary>
	static string Panel() { return GUI.drawn.FirstOrDefault(s => s.Contains("Finished!")); }

	/// <summary>
	/// Reads the non-public "ai" array by reflection; it is null on a track without opponents.
	/// </summary>
	static GameObject[] Opponents(gamelogic gl) { return (GameObject[])typeof(gamelogic).GetField("ai", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(gl); }

	static void Restart()
	{
		GUI.click = "Restart";
		Steps(2);
	}

	[Fact]
	public void Countdown_shows_the_lights_then_starts_the_race()
	{
		var gl = Scene();
		var light = gl.sema.renderer.material;
		// 49 + 3 × 50 + 3 = 202 frames, the same count that Countdown steps.
		Steps(49);
		Assert.Null(light.GetTexture("_MainTex"));
		for (int i = 0; i < 3; i++)
		{
			Steps(50);
			Assert.Same(gl.semaTx[i], light.GetTexture("_MainTex"));
			Assert.False(gl.ingame);
		}
		Steps(3);
		Assert.Same(gl.semaTx[3], light.GetTexture("_MainTex"));
		Assert.True(gl.ingame);
		Assert.Contains("LAP 0/3", GUI.drawn);
	}

	[Fact]
	public void A_touch_behind_the_car_turns_it_away_and_drives_it()
	{
		var gl = Scene();
		var sound = gl.GetComponent<AudioSource>();
		Countdown();
		Assert.Same(gl.audios[3], sound.clip);
		Assert.True(sound.isPlaying);
		// The touch is 150 px right of and below the screen centre.
		Touch(150, -150);
		Steps(50);
		Assert.InRange(gl.car.transform.eulerAngles.z, 20, 45);
		Assert.True(gl.speed > 1);
		Assert.True(gl.car.transform.position.x < -0.8f);
		// Once the car is driving, the clip changes from audios[3] to audios[2].
		Assert.Same(gl.audios[2], sound.clip);
	}

	[Fact]
	public void Checkpoints_in_order_count_laps_and_the_race_ends_after_the_last()
	{
		var gl = Scene();
		Countdown();
		Pass(gl.car, gl.track[0]);
		Assert.Equal(1, gl.lapActual);
		int next = gl.trackNext;
		// Skipping ahead to the checkpoint after the expected one leaves trackNext unchanged.
		Pass(gl.car, gl.track[next + 1]);
		Assert.Equal(next, gl.trackNext);
		while (gl.lapActual < 3)
			Pass(gl.car, gl.track[gl.trackNext]);
		// A signed time difference is drawn once lap 3 is reached, but the race is not yet over.
		Assert.Contains(GUI.drawn, s => s.StartsWith("+") || s.StartsWith("-"));
		Assert.False(gl.gameIsOver);
		Finish(gl);
		// lapActual goes one past the lap count, while the HUD stops at 3/3.
		Assert.Equal(4, gl.lapActual);
		Assert.Contains("LAP 3/3", GUI.drawn);
		Assert.StartsWith("Practice Finished!", Panel());
	}

	[Fact]
	public void The_stored_track_picks_its_prefabs_laps_opponents_and_time()
	{
		var gl = Scene(1);
		Assert.Equal("track1(Clone)", gl.trackRoot.name);
		Assert.True(GameObject.Find("track1deco(Clone)"));
		Assert.Single(Opponents(gl));
		Assert.Contains("LAP 0/3", GUI.drawn);
		Countdown();
		Finish(gl);
		Assert.Contains("Level Time: 00:40:00", Panel());

		// An out-of-range track id falls back to track0 with no opponents.
		gl = Scene(11);
		Assert.Equal("track0(Clone)", gl.trackRoot.name);
		Assert.Null(Opponents(gl));
	}

	[Fact]
	public void Finishing_practice_unlocks_the_first_race_track()
	{
		var gl = Scene();
		Countdown();
		Finish(gl);
		Assert.EndsWith("Race track unlocked!", Panel());
		Assert.Equal(1, EncryptedPlayerPrefs.GetInt("trackMaxUnlocked"));
	}

	[Fact]
	public void Race_end_unlocks_under_the_time_limit_else_pays_credits_and_keeps_the_best_time()
	{
		var gl = Scene(1, 1);
		Countdown();
		// Moving the start back 10 s makes the race last about 10 s, well under track 1's 40 s.
		gl.ticksStart -= 10 * System.TimeSpan.TicksPerSecond;
		Finish(gl);
		Assert.EndsWith("New track unlocked!", Panel());
		Assert.Equal(2, EncryptedPlayerPrefs.GetInt("trackMaxUnlocked"));
		int best = EncryptedPlayerPrefs.GetInt("bestTime1");
		// A race of about 10 s is stored as a value between 100 and 110.
		Assert.InRange(best, 100, 110);

		var credits = (VirtualCurrency)StoreInfo.GetItemByItemId("credits");
		int balance = credits.GetBalance();
		Restart();
		gl = Logic();
		Countdown();
		// Now the race lasts about 50 s, over the limit, so it pays 1 credit instead and keeps the
		// earlier best time.
		gl.ticksStart -= 50 * System.TimeSpan.TicksPerSecond;
		Finish(gl);
		Assert.EndsWith("Won 1 credits!", Panel());
		Assert.Equal(balance + 1, credits.GetBalance());
		Assert.Equal(best, EncryptedPlayerPrefs.GetInt("bestTime1"));
		Assert.Contains("Your best Time: 00:10:0", Panel());
	}

	[Fact]
	public void Under_the_limit_on_an_older_track_a_race_gives_a_new_car_or_triple_credits()
	{
		var seen = new HashSet<string>();
		Scene(1, 2);
		// Restart runs as the loop step after each race, and the loop stops once both outcomes
		// have been seen.
		for (int race = 0; race < 10 && seen.Count < 2; race++, Restart())
		{
			Countdown();
			Finish(Logic());
			seen.Add(Panel().Split('\n').Last());
		}
		Assert.Equal(new[] { "New car unlocked!", "Won 3 credits!" }, seen.OrderBy(s => s));
		Assert.InRange(EncryptedPlayerPrefs.GetInt("carColorUnlocked"), 1, 9);
	}

	[Fact]
	public void Stored_upgrades_raise_fuel_tyres_and_brakes_after_a_restart()
	{
		var gl = Scene();
		Countdown();
		Finish(gl);
		EncryptedPlayerPrefs.SetInt("carFuelLevel", 3);
		EncryptedPlayerPrefs.SetInt("carTyreLevel", 2);
		EncryptedPlayerPrefs.SetInt("carBrakesLevel", 4);
		Restart();
		Assert.Equal("ingame", Application.loadedLevelName);
		gl = Logic();
		// Fuel level 3 gives 115, tyre level 2 gives 110 and brakes level 4 gives a drag of 1.25.
		Assert.Equal(115, gl.fuelMax);
		Assert.Equal(110, gl.tyreMax);
		Assert.Equal(1.25f, gl.car.rigidbody2D.drag, 4);
	}

	[Fact]
	public void Fuel_and_tyres_wear_and_an_empty_one_pulses_its_warning()
	{
		var gl = Scene();
		Countdown();
		float fuelGauge = gl.fuelIndicator.transform.eulerAngles.z, tyreGauge = gl.tyreIndicator.transform.eulerAngles.z;
		Touch(150, 0);
		Steps(100);
		Assert.InRange(gl.fuel, 0.1f, gl.fuelMax - 1);
		Assert.InRange(gl.tyre, 0.1f, gl.tyreMax - 5);
		Assert.True(gl.fuelIndicator.transform.eulerAngles.z > fuelGauge);
		Assert.True(gl.tyreIndicator.transform.eulerAngles.z > tyreGauge);
		Assert.False(gl.fuelDepleted.renderer.enabled);

		// An empty tank shows the warning, and its red tint changes from frame to frame while
		// green stays 0.
		gl.fuel = 0;
		Steps(1);
		var warning = gl.fuelDepleted.renderer;
		var tint = warning.material.GetColor("_TintColor");
		Steps(5);
		Assert.True(warning.enabled);
		Assert.False(gl.tyreDepleted.renderer.enabled);
		Assert.Equal(0, tint.g);
		Assert.NotEqual(tint.r, warning.material.GetColor("_TintColor").r);
		gl.tyre = 0;
		Steps(1);
		Assert.True(gl.tyreDepleted.renderer.enabled);
	}

	[Fact]
	public void Pickups_appear_at_an_opponent_and_the_car_collects_them()
	{
		var gl = Scene(1);
		var opponent = Opponents(gl)[0];
		Countdown();
		// With both timers at 1, the pickups are still absent after one frame and appear on the
		// second.
		gl.collectableFuelGenTime = gl.collectableTyreGenTime = 1;
		Steps(1);
		Assert.False(gl.collectableFuel);
		Steps(1);
		Assert.True((gl.collectableFuel.transform.position - opponent.transform.position).magnitude < 0.1f);
		Assert.True((gl.collectableTyre.transform.position - opponent.transform.position).magnitude < 0.1f);
		gl.fuel = gl.tyre = 50;
		// Both pickups sit at the opponent's position, so one pass collects both and refills each
		// to its maximum.
		Pass(gl.car, gl.collectableFuel);
		Assert.False(gl.collectableFuel);
		Assert.False(gl.collectableTyre);
		Assert.Equal(gl.fuelMax, gl.fuel);
		Assert.Equal(gl.tyreMax, gl.tyre);
		Assert.Equal(1, gl.collectedFuelActual);
		Assert.Equal(1, gl.collectedTyreActual);
		// The collected counts are written to prefs when the race ends.
		Finish(gl);
		Assert.Equal(1, EncryptedPlayerPrefs.GetInt("collectedFuel"));
		Assert.Equal(1, EncryptedPlayerPrefs.GetInt("collectedTyre"));
	}

	[Fact]
	public void Opponents_take_the_grid_and_follow_the_waypoints_around()
	{
		var gl = Scene(7);
		var opponents = Opponents(gl);
		Assert.Equal(4, opponents.Length);
		Assert.Equal(new Vector3(-.8f, -1.6f, 0), opponents[3].transform.position);
		var driver = opponents[0].GetComponent<AiCarController>();
		int first = driver.trackNext;
		Countdown();
		Steps(150);
		int next = driver.trackNext;
		Assert.NotEqual(first, next);

		var seen = new List<int>();
		for (int i = 0; i < IngameScene.checkpoints; i++)
		{
			// Each pass moves the driver to the following waypoint, wrapping around; if next is
			// the last index, seen starts at 0.
			Pass(opponents[0], gl.track[driver.trackNext]);
			seen.Add(driver.trackNext);
		}
		Assert.Equal(Enumerable.Range(next + 1, IngameScene.checkpoints).Select(i => i % IngameScene.checkpoints), seen);
	}

	[Fact]
	public void Race_end_reports_to_game_services_only_when_signed_in()
	{
		var gl = Scene(1);
		Social.localUser.Authenticate(success => { });
		Countdown();
		Finish(gl);
		// While signed in, five reports are made in this order, and the runs count is 1.
		Assert.Equal(new[] { "LEADERBOARD_ID_RUNS", "LEADERBOARD_ID_TOP_SPEED", "LEADERBOARD_ID_DISTANCE", "LEADERBOARD_ID_CREDITS", "LEADERBOARD_ID_TRACK_1" }, Social.reports.Select(r => r.Split(' ')[0]));
		Assert.Contains("LEADERBOARD_ID_RUNS 1", Social.reports);
		GUI.click = "Leaderboard";
		Steps(1);
		Assert.Equal("leaderboard shown", Social.reports.Last());

		// Scene clears the sign-in, so this race reports nothing.
		gl = Scene(1);
		Countdown();
		Finish(gl);
		Assert.Empty(Social.reports);
	}

	[Fact]
	public void Escape_and_the_menu_button_load_the_menu()
	{
		Scene();
		Input.keysDown.Add("escape");
		// Two frames are enough for the key press to load the menu and remove gamelogic.
		Steps(2);
		Assert.Equal("menu", Application.loadedLevelName);
		Assert.Null(GameObject.Find("gamelogic"));

		Scene();
		GUI.click = "Menu";
		Steps(2);
		Assert.Equal("menu", Application.loadedLevelName);
	}

	[Fact]
	public void Wildcard_text_fades_in_after_its_delay()
	{
		Scene();
		var text = GameObject.Find("wildcard").GetComponent<TextMesh>();
		Assert.Equal(0, text.color.r);
		Steps(200);
		Assert.InRange(text.color.r, 0.01f, 1);
	}
}
