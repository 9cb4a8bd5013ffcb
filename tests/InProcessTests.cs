using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Starts the host's scenes inside the test process, for what a test's own call must do:
// spawn the sprites only a fast device makes, move a far object up close, answer the billing stand-in
// as paid, read the sounds, stream the track's last segments, drop the car under the road and press the
// cheap car rig's pedal.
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

	// the track scene's main menu, loaded afresh whatever an earlier test left
	public void Menu() {
		Engine.LoadScene("aGenTrack");
		Step(10);
	}

	// runs frames until the game state is the one wanted, at most the given seconds
	public bool WaitState(int state, float seconds) {
		for (int i = 0; i < seconds * 30 && MainLoop_Script.gameState != state; i++) Engine.Step();
		return MainLoop_Script.gameState == state;
	}
}

// The sprite manager (wheel-slip dirt is spawned only on fast devices, which this phone never is),
// the distance fade and the track's last segments, the sounds held by a pause, a paid purchase, which
// unlocks the Down-Hill run, the view of a falling car and the cheap car rig driven by its pedal.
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
		game.Menu();	// whichever test ran before
		game.Tap("Race");
		Assert.True(game.WaitState(2, 5));
		game.Step(60);
		game.Tap("icon_pause");	// its click is held by the pause
		game.Step(60);
		game.Tap("icon_play");	// its click starts a frame before play goes on
		float[] clicks = UnityEngine.Object.FindObjectsOfType<AudioSource>().Where(a => a.enabled && a.name.EndsWith("(MenuSound)")).Select(a => a.time).ToArray();
		Assert.Equal(2, clicks.Length);
		Assert.True(clicks[1] > clicks[0], "the resume click restarted: " + string.Join(" ", clicks));
		game.Menu();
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

	[Fact]
	public void TrackStreamsObjectsUpToTheLastSegment() {
		trackGenerator tg = GameObject.Find("a-TrackGenerator").GetComponent<trackGenerator>();
		tg.updateTrackSegments(145, true);	// a section set up near the finish
		tg.updateTrackSegments(149, false);	// the car on the last segment
		game.Step(4);
		int[] streamed = UnityEngine.Object.FindObjectsOfType<trackSegment>().Where(s => s.gotObjects).Select(s => s.segId).OrderBy(s => s).ToArray();
		tg.updateTrackSegments(0, true);	// the menu's again
		Assert.Equal(Enumerable.Range(144, 6), streamed);
	}

	[Fact]
	public void FellViewLevelsOutGraduallyWhileTheCarFalls() {
		game.Menu();
		game.Tap("Race");
		Assert.True(game.WaitState(2, 5));
		PlayerCar_Script car = MainLoop_Script.m.playerCar;
		car.transform.position += Vector3.down * 20;	// under the road: it falls
		game.Step(2);
		Assert.True(car.crashedOut);
		Transform cam = Camera.main.transform;
		float down = cam.forward.y;
		game.Step(30);
		Assert.InRange(cam.forward.y, down * 0.6f, down * 0.2f);	// a second on it still looks down, less steeply
		game.Menu();
	}

	[Fact]
	public void CheapCarReversesStraight() {
		Engine.LoadScene("viewer");
		game.Step(5);
		Rigidbody car = GameObject.Find("ViewerCar").rigidbody;
		Camera.main.GetComponent<DummyScript>().input_gas = -1;	// full reverse on the rig's pedal (its touch buttons are off)
		float side = 0;
		for (int i = 0; i < 60; i++) {
			game.Step(1);
			side = Mathf.Max(side, Mathf.Abs(car.velocity.x));
		}
		float back = car.velocity.z;
		game.Menu();
		Assert.True(back < -20, "reversing at " + back);
		Assert.True(side < 0.3f, "sideways at " + side);
	}
}
