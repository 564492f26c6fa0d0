/// <summary>
/// Named trophy numbers as integer constants; the values skip 6.
/// </summary>
public static class TrophyType
{
	public const int OneHO = 3;
	public const int FiveHO = 4;
	public const int OneChapterHO = 5;
	public const int FindA4Object = 7;
}
