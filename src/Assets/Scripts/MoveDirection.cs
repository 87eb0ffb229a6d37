// where a window slides: off to the left, off to the right, or to the centre of the screen
public enum MoveDirection
{
	/// <summary>
	/// LEFT and RIGHT must stay 0 and 1: showWindow casts a counter cycling 0, 1 to this enum.
	/// </summary>
	LEFT = 0,
	RIGHT = 1,
	H_CENTER = 2
}
