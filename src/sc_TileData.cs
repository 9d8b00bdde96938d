public static class sc_TileData
{
	//the game types as GameUI.currentGameType gives them
	public static class GameType
	{
		public const int TILES = GameUI.GAME_TILES_COUNT;
		public const int CHARACTER = GameUI.GAME_TOKEN;
	}
}
