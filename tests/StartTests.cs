/*
 * Boots a game, waits for its menu, then checks the menu entries, game state 0 and the aGenTrack
 * scene.
 */
using Xunit;

// The start and the main menu.
public class StartTests {
	[Fact]
	public void StartShowsTheMainMenu() {
		using var g = new Game();
		g.WaitMenu();
		var texts = g.Texts();
		// Each entry only has to appear among the shown texts, so extra texts do not fail the
		// test.
		foreach (string row in new[] { "menuTitleLogo", "Race", "icon_ghost", "LeaderBoard", "Practice Stage 1", "icon_up", "icon_dn", "icon_googlePlay", "Garage", "Achievements", "Options", "More Games" })
			Assert.Contains(row, texts);
		Assert.Equal(0, g.GameState);
		Assert.Equal("aGenTrack", g.State()["scene"]);
	}
}
