/// <summary>
/// The seats of a game. The values index score counters, environments and lobby seats, so One is 0
/// and the order stays.
/// </summary>
public enum PlayerID
{
	One,
	Two,
	Three,
	Four
}
