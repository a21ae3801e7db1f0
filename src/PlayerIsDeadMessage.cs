using System.IO;

/// <summary>
/// Sent when the server tells all clients a player is dead
/// </summary>
public class PlayerIsDeadMessage : BaseServerMessage
{
	public ulong deadPlayerID;

	public PlayerIsDeadMessage(ulong deadPlayerID) : base(GameNetworkMessage.PlayerForceDead)
	{
		this.deadPlayerID = deadPlayerID;
	}

	/// <summary>
	/// The packet is 9 bytes: the type byte plus the 8-byte Steam ID of the dead player.
	/// </summary>
	public PlayerIsDeadMessage(BinaryReader reader) : base(reader)
	{
		this.deadPlayerID = reader.ReadUInt64();
	}

	public override void Write(BinaryWriter writer)
	{
		base.Write(writer);
		writer.Write(this.deadPlayerID);
	}
}
