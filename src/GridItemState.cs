/// <summary>
/// The looks of a shop grid cell; the values index ItemsGridObject.stateObjects.
/// </summary>
public enum GridItemState
{
	LOCKED,
	LOCKED_SELECTED,
	UNLOCKED,
	UNLOCKED_SELECTED
}
