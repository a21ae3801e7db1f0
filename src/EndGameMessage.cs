/*
 * Carries the winner's 64-bit id and a 16-bit points value after the type byte, 11 bytes in all,
 * and the reader constructor reads them in the order Write emits them.
 */
using System.IO;

/// <summary>
/// Sent when a game ends
/// </summary>
public class EndGameMessage : BaseServerMessage
{
	public ulong winnerSteamID;
	public short points;

	public EndGameMessage(ulong steamId, short points) : base(GameNetworkMessage.EndGame)
	{
		this.winnerSteamID = steamId;
		this.points = points;
	}

	public EndGameMessage(BinaryReader reader) : base(reader)
	{
		this.winnerSteamID = reader.ReadUInt64();
		this.points = reader.ReadInt16();
	}

	public override void Write(BinaryWriter writer)
	{
		base.Write(writer);
		writer.Write(this.winnerSteamID);
		writer.Write(this.points);
	}
}
