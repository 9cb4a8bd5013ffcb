using System;
using System.IO;
using UnityEngine;
using Xunit;

// Starts the host's scenes inside the test process, for what a test's own call must do:
// spawn the sprites only a fast device makes, and answer the billing stand-in as paid.
public sealed class InProcessGame {
	public InProcessGame() {
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.GetTempFileName());
		Scenes.Add();
		Engine.LoadScene("splash");
		for (int i = 0; i < 300 && Application.loadedLevelName != "aGenTrack"; i++) Engine.Step();
		Step(10);
	}

	public void Step(int frames) {
		for (int i = 0; i < frames; i++) Engine.Step();
	}
}

// Job 16, the sprite manager (wheel-slip dirt is spawned only on fast devices, which this phone
// never is), and job 7's paid purchase.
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
	public void PaidCarPurchaseUnlocksKitItemsDownHillAndAdCredits() {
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
	}
}
