/// <summary>
/// Facing of a unit or team: RIGHT is team A's direction 1.
/// </summary>
public static class DIRECTION {
	public const int RIGHT = 1;
}
