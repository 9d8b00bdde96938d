/// <summary>
/// Names the sound clips that game events play, as string constants. They are passed to
/// sc_AudioDictionary.GetSound, which matches clip names without regard to case, so each value must
/// equal the name of an AudioClip in that component's sounds array.
/// </summary>
public static class SoundsDictionary
{
	public static readonly string TILE_SELECTION = "tile_pop_";

	public static readonly string TILE_DESTRUCTION_NORMAL = "tile_pops";

	public static readonly string TILE_DESTRUCTION_ROCK = "rock_tile";

	public static readonly string TILE_DESTRUCTION_JELLY = "jelly";

	public static readonly string WORD_CORRECT = "word_correct";

	public static readonly string WORD_INCORRECT = "wrong_word";

	public static readonly string SPECIAL_TILE_CREATION = "bonus_tile_created";

	public static readonly string POWERUP_HAMMER = "powerup_hammer";

	public static readonly string POWERUP_X2 = "powerup_x2";

	public static readonly string XPLODER = "bonus_effect";

	public static readonly string BOMB_EXPLODE = "bomb_tile";

	public static readonly string PADLOCK_FLIP = "locked_tile";
}
