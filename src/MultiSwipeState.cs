public enum MultiSwipeState
{
	/// <summary>
	/// NONE is 0, so a field left at its default means no swipe.
	/// </summary>
	NONE,
	PRESSED,
	UP,
	DOWN,
	LEFT,
	RIGHT,
	SWIPPED_UP,
	SWIPPED_DOWN
}
