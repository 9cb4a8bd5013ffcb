using System;
using System.IO;
using UnityEngine;
using Xunit;

// Job 16, the sprite manager: wheel-slip dirt is spawned only on fast devices, which this phone
// never is, so this test loads the track scene in its own process and spawns dirt as the wheels do.
public class SpriteTests {
	[Fact]
	public void SpawnedDirtAndDustAreBatchedMoveFadeAndAreRemoved() {
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.GetTempFileName());
		Scenes.Add();
		Engine.LoadScene("aGenTrack");
		Engine.Step();
		Assert.NotNull(MainLoop_Script.m.sm);	// Awake went on past the sprite manager
		mySprite dirt = MainLoop_Script.m.spawnSprite(mySprite.spriteType.sprite_dirt, 2, new Vector3(0, 2, 5), 0, false);
		dirt.SetMove(new Vector3(4, 0, 0), Vector3.zero);
		dirt.SetAlphaFade(0.5f);
		MainLoop_Script.m.spawnSprite(mySprite.spriteType.sprite_dust, 3, new Vector3(0, 2, 8), 45, true).SetAlphaFade(0.5f);
		Mesh mesh = GameObject.Find("SpriteManager").GetComponent<MeshFilter>().sharedMesh;
		Engine.Step();
		Assert.Equal(8, mesh.vertexCount);
		Vector3 at = mesh.vertices[0];
		float alpha = mesh.colors[0].a;
		for (int i = 0; i < 5; i++) Engine.Step();
		Assert.True(mesh.vertices[0].x > at.x);
		Assert.True(mesh.colors[0].a < alpha);
		for (int i = 0; i < 300 && mesh.vertexCount > 0; i++) Engine.Step();
		Assert.Equal(0, mesh.vertexCount);
		Assert.False(dirt);
	}
}
