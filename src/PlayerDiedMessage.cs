/*
 * Carries one float speed after the type byte, five bytes per message, read back in write order.
 */
using System.IO;

/// <summary>
/// Sent when player dies
/// </summary>
public class PlayerDiedMessage : BaseServerMessage
{
	public float speed;

	public PlayerDiedMessage(float speed) : base(GameNetworkMessage.PlayerDead)
	{
		this.speed = speed;
	}

	public PlayerDiedMessage(BinaryReader reader) : base(reader)
	{
		this.speed = reader.ReadSingle();
	}

	public override void Write(BinaryWriter writer)
	{
		base.Write(writer);
		writer.Write(this.speed);
	}
}
