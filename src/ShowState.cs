/// <summary>
/// Seven display stages, numbered from WAITING at zero to GAME_OVER at six.
/// </summary>
public enum ShowState
{
	WAITING = 0,
	WHOLE_HAND,
	INNER_HAND,
	ZOOM_IN,
	FLY,
	READY,
	GAME_OVER,
}
