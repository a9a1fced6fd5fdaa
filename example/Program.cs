// The start: plays the engine's part for the game's scripts. It builds the "ingame" scene, signs the
// player in as the platform would, plays the practice race and a race on track 1 as a player would,
// and prints what the screen shows.
using System.Diagnostics;
using System.Linq;
using Soomla.Store;
using UnityEngine;

public static class Program
{
	static readonly Stopwatch clock = Stopwatch.StartNew();
	static long frames;

	public static void Main()
	{
		IngameScene.Register();
		Social.localUser.Authenticate(success => { });
		Application.LoadLevel("ingame");
		System.Console.WriteLine("Practice on track 0");
		Race();
		// the menu stores the chosen track
		EncryptedPlayerPrefs.SetInt("trackID", 1);
		Click("Restart");
		System.Console.WriteLine("Race on track 1");
		Race();
		System.Console.WriteLine("Credits: " + ((VirtualCurrency)StoreInfo.GetItemByItemId("credits")).GetBalance());
		System.Console.WriteLine("Reports: " + string.Join(", ", Social.reports));
		Click("Leaderboard");
		System.Console.WriteLine("Leaderboard: " + Social.reports.Last());
		Click("Menu");
		Frame();
		System.Console.WriteLine("Level loaded: " + Application.loadedLevelName);
	}

	static void Race()
	{
		Frame();
		var gl = GameObject.Find("gamelogic").GetComponent<gamelogic>();
		Texture light = null;
		while (!gl.ingame)
		{
			Frame();
			var shown = gl.sema.renderer.material.GetTexture("_MainTex");
			if (shown != light)
				System.Console.WriteLine($"{Time.timeSinceLevelLoad:0.00} s: {shown.name}");
			light = shown;
		}
		for (int lap = -1; !gl.gameIsOver; )
		{
			Player.Touch(gl);
			Frame();
			if (gl.lapActual != lap && !gl.gameIsOver)
				Show("HUD");
			lap = gl.lapActual;
		}
		Input.touches = new Touch[0];
		Show("Results");
	}

	// One frame, paced to real time, since the race clock reads the wall clock.
	static void Frame()
	{
		Application.Step();
		frames++;
		while (clock.ElapsedMilliseconds < frames * 20)
			System.Threading.Thread.Sleep(1);
	}

	static void Click(string caption)
	{
		GUI.click = caption;
		Frame();
	}

	static void Show(string title)
	{
		System.Console.WriteLine(title + ": " + string.Join(" | ", GUI.drawn.Where(s => s != "").Select(s => s.Replace("\n", " "))));
	}
}
