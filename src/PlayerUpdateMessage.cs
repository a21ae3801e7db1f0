/*
 * Carries three floats, a time and two angles, after the type byte, 13 bytes per message. The
 * reader constructor must read them in the same order Write emits them.
 */
using System.IO;

/// <summary>
/// Sent to update a remote player position animation
/// </summary>
public class PlayerUpdateMessage : BaseServerMessage
{
	public float time;
	public float angle1;
	public float angle2;

	public PlayerUpdateMessage(float time, float angle1, float angle2) : base(GameNetworkMessage.PlayerUpdate)
	{
		this.time = time;
		this.angle1 = angle1;
		this.angle2 = angle2;
	}

	public PlayerUpdateMessage(BinaryReader reader) : base(reader)
	{
		this.time = reader.ReadSingle();
		this.angle1 = reader.ReadSingle();
		this.angle2 = reader.ReadSingle();
	}

	public override void Write(BinaryWriter writer)
	{
		base.Write(writer);
		writer.Write(this.time);
		writer.Write(this.angle1);
		writer.Write(this.angle2);
	}
}
