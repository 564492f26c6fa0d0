/// <summary>
/// Holds one gameplay constant, M3F_LOCKS, with the value 1.
/// </summary>
public static class Gameplay
{
	public const int M3F_LOCKS = 1;
}
