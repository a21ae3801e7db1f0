/// <summary>
/// Lists eight network message kinds, numbered from zero in declaration order.
/// </summary>
public enum GameNetworkMessage
{
	Connect = 0,
	StartGame,
	PlayerJumnp,
	PlayerDead,
	PlayerForceDead,
	PlayerUpdate,
	EndGame,
	Ping,
}
