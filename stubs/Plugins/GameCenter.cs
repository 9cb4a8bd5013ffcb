// Stand-in for the iOS Game Center plugin (GameCenterBinding and its types): not available on this device, calls do nothing.
public enum GameCenterLeaderboardTimeScope { Today, Week, AllTime }

public class GameCenterScore
{
	public long value;
}

public class GameCenterAchievement
{
	public string identifier;
}

public class GameCenterAchievementMetadata
{
	public string title;
}

public static class GameCenterBinding
{
	public static bool isGameCenterAvailable() { return false; }
	public static void retrieveScores(bool friendsOnly, GameCenterLeaderboardTimeScope timeScope, int start, int end, string leaderboardId) { }
	public static void getAchievements() { }
	public static void resetAchievements() { }
}
