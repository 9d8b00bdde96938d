/// <summary>
/// Holds the life count constant of 5.
/// </summary>
public static class Peanult
{
	public const int Lives = 5;
}
