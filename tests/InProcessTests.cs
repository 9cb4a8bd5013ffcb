using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Starts the host's scenes inside the test process, for what a test's own call must do:
// spawn the sprites only a fast device makes, answer the billing stand-in as paid, read the sounds.
public sealed class InProcessGame {
	public readonly StringWriter log = new StringWriter();	// the game's Debug.Log lines

	public InProcessGame() {
		Console.SetOut(log);
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.GetTempFileName());
		Scenes.Add();
		Engine.LoadScene("splash");
		for (int i = 0; i < 300 && Application.loadedLevelName != "aGenTrack"; i++) Engine.Step();
		Step(10);
	}

	public void Step(int frames) {
		for (int i = 0; i < frames; i++) Engine.Step();
	}

	// a finger on what the last GUI pass drew with this text, as the host's tap does
	public void Tap(string text) {
		Rect r = GUI.drawn.First(i => i.text == text).rect;
		Vector2 at = new Vector2(r.center.x, Screen.height - r.center.y);
		Input.HostTouch(0, at, true);
		Step(1);
		Input.HostTouch(0, at, false);
		Step(3);
	}

	// runs frames until the game state is the one wanted, at most the given seconds
	public bool WaitState(int state, float seconds) {
		for (int i = 0; i < seconds * 30 && MainLoop_Script.gameState != state; i++) Engine.Step();
		return MainLoop_Script.gameState == state;
	}
}

// Job 16, the sprite manager (wheel-slip dirt is spawned only on fast devices, which this phone
// never is), job 5's sounds held by a pause, and job 7's paid purchase, which unlocks job 4's Down-Hill run.
public class InProcessTests : IClassFixture<InProcessGame> {
	readonly InProcessGame game;
	public InProcessTests(InProcessGame game) { this.game = game; }

	[Fact]
	public void SpawnedDirtAndDustAreBatchedMoveFadeAndAreRemoved() {
		Assert.NotNull(MainLoop_Script.m.sm);	// Awake went on past the sprite manager
		mySprite dirt = MainLoop_Script.m.spawnSprite(mySprite.spriteType.sprite_dirt, 2, new Vector3(0, 2, 5), 0, false);
		dirt.SetMove(new Vector3(4, 0, 0), Vector3.zero);
		dirt.SetAlphaFade(0.5f);
		MainLoop_Script.m.spawnSprite(mySprite.spriteType.sprite_dust, 3, new Vector3(0, 2, 8), 45, true).SetAlphaFade(0.5f);
		Mesh mesh = GameObject.Find("SpriteManager").GetComponent<MeshFilter>().sharedMesh;
		game.Step(1);
		Assert.Equal(8, mesh.vertexCount);
		Vector3 at = mesh.vertices[0];
		float alpha = mesh.colors[0].a;
		game.Step(5);
		Assert.True(mesh.vertices[0].x > at.x);
		Assert.True(mesh.colors[0].a < alpha);
		game.Step(300);
		Assert.Equal(0, mesh.vertexCount);
		Assert.False(dirt);
	}

	// play goes on with the sounds the pause held, and starts no other sound over
	[Fact]
	public void ResumeGoesOnWithThePausedSoundsOnly() {
		Engine.LoadScene("aGenTrack");	// the menu, whichever test ran before
		game.Step(10);
		game.Tap("Race");
		Assert.True(game.WaitState(2, 5));
		game.Step(60);
		game.Tap("icon_pause");	// its click is held by the pause
		game.Step(60);
		game.Tap("icon_play");	// its click starts a frame before play goes on
		float[] clicks = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.enabled && a.name.EndsWith("(MenuSound)")).Select(a => a.time).ToArray();
		Assert.Equal(2, clicks.Length);
		Assert.True(clicks[1] > clicks[0], "the resume click restarted: " + string.Join(" ", clicks));
		Engine.LoadScene("aGenTrack");
		game.Step(10);
	}

	[Fact]
	public void PaidCarPurchaseUnlocksKitItemsAdCreditsAndDownHill_WhichRunsFromTheFinishDownTo139() {
		MainLoop_Script m = MainLoop_Script.m;
		Assert.False(m.unlockDownHill);
		GoogleIAB.testPurchaseAnswer = GoogleIAB.Answer.Paid;
		PLUGINS.m.makePurchase("6809");	// what the garage's buy button calls for Car Kit 1
		GoogleIAB.testPurchaseAnswer = GoogleIAB.Answer.Unpaid;
		game.Step(3);
		Assert.Equal(1, m.mod_kit);
		Assert.True(m.unlockDownHill);
		foreach (string item in new[] { "Car Kit 1", "Spoiler", "Tires", "Suspension", "Gear Ratio", "Differential" })
			Assert.Equal(1, PlayerPrefs.GetInt(item));
		Assert.False(PlayerPrefs.HasKey("Brakes"));
		Assert.Equal(75, PlayerPrefs.GetInt("adCredit"));
		PLUGINS.m.ad_Stop();	// a race hides the banner,
		PLUGINS.m.ad_Start();	// and a credit pays for the next one
		Assert.Equal(74, PlayerPrefs.GetInt("adCredit"));

		for (int i = 0; i < 3; i++) game.Tap("icon_up");
		game.Tap("Down-Hill Mayhem");
		Assert.Equal(1, MainLoop_Script.gameState);
		Assert.True(game.WaitState(2, 5));
		Assert.True(game.WaitState(3, 120));	// straight down with auto-gas
		Assert.Contains("FINISH (end of down-hill) seg=13", game.log.ToString());	// below 139
		float t = m.raceTimer;
		game.Step(240);	// the end screen
		Assert.InRange(PlayerPrefs.GetInt("downhill"), t * 100 - 1, t * 100 + 1);
	}
}
