/// <summary>
/// Receives two player events: a death with its speed, and a jump.
/// </summary>
public interface INetworkClient
{
	void PlayerDied(float speed);
	void PlayerJump();
}
