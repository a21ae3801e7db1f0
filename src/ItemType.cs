/// <summary>
/// Shop item kinds. The values are the shop tab indexes: CHARACTER 0, ITEM (hats) 1, BACKGROUND
/// (clocks) 2.
/// </summary>
public enum ItemType
{
	CHARACTER = 0,
	ITEM = 1,
	BACKGROUND = 2,
	HAT = 3
}
