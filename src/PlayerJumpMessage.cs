/*
 * Carries a one-byte position and a 16-bit points value after the type byte, four bytes in all, so
 * position holds only 0 to 255.
 */
using System.IO;

/// <summary>
/// Sent when player makes a jump
/// </summary>
public class PlayerJumpMessage : BaseServerMessage
{
	public byte position;
	public short points;

	public PlayerJumpMessage(byte position, short points) : base(GameNetworkMessage.PlayerJumnp)
	{
		this.position = position;
		this.points = points;
	}

	public PlayerJumpMessage(BinaryReader reader) : base(reader)
	{
		this.position = reader.ReadByte();
		this.points = reader.ReadInt16();
	}

	public override void Write(BinaryWriter writer)
	{
		base.Write(writer);
		writer.Write(this.position);
		writer.Write(this.points);
	}
}
