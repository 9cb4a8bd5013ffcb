using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Starts the host's scenes inside the test process, for what a test's own call must do:
// spawn the sprites only a fast device makes, move a far object up close, and answer the billing
// stand-in as paid.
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
		Tap(new Vector2(r.center.x, Screen.height - r.center.y));
	}

	// a finger down for one frame at a screen point (bottom-left origin, as the engine's touches)
	public void Tap(Vector2 at) {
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
// never is) and the distance fade, and job 7's paid purchase, which unlocks job 4's Down-Hill run.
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

	[Fact]
	public void AStuckBubbleBurstsOnATapOnItButNotOnOneBesideIt() {
		Transform cam = Camera.main.transform;
		Vector3 at = cam.position + cam.forward * 5 + cam.right * 2 - cam.up;	// right of and below the screen's centre
		mySprite bubble = MainLoop_Script.m.spawnSprite(mySprite.spriteType.sprite_bubble_stuck, 0, at, 0, false);
		Vector2 scr = Camera.main.WorldToScreenPoint(at);
		game.Tap(scr + new Vector2(100, 0));	// past its edge: 1 m wide at 5 m is 133 pixels of 768 at 60 degrees
		Assert.True(bubble);
		game.Tap(scr);
		Assert.False(bubble);
	}

	[Fact]
	public void TheFarMountainIsOpaqueUpCloseAndFadesOutFromItsFadeStart() {
		GameObject mount = GameObject.Find("mountain_far");
		Vector3 cam = Camera.main.transform.position;
		mount.transform.position = cam + Vector3.forward * 900;	// closer than its fade start, 1000
		game.Step(1);
		Assert.True(mount.renderer.enabled);
		Assert.Equal(1f, mount.renderer.sharedMaterial.color.a);
		mount.transform.position = cam + Vector3.forward * 1400;	// four fifths of the way to its end, 1500
		game.Step(1);
		Assert.Equal(0.2f, mount.renderer.sharedMaterial.color.a, 3);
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
