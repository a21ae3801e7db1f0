/*
 * Serializes network messages as a leading message-type byte followed by subclass fields.
 * Subclasses call the base Write first and add a BinaryReader constructor that reads fields in the
 * same order. ToBytes runs Write into a memory buffer, and ReadMessage rebuilds a subclass through
 * that reader constructor.
 */
using System;
using System.IO;

/// <summary>
/// Base server message, that can be connected to the network message using byte input
/// </summary>
public class BaseServerMessage
{
	protected GameNetworkMessage message;

	public BaseServerMessage(GameNetworkMessage msg)
	{
		this.message = msg;
	}

	public BaseServerMessage(BinaryReader reader)
	{
		this.message = (GameNetworkMessage)reader.ReadByte();
	}

	public GameNetworkMessage GetMessageType()
	{
		return this.message;
	}

	public virtual void Write(BinaryWriter writer)
	{
		writer.Write((byte)this.message);
	}

	public byte[] ToBytes()
	{
		byte[] result = null;
		using (MemoryStream memoryStream = new MemoryStream())
		{
			using (BinaryWriter writer = new BinaryWriter(memoryStream))
			{
				this.Write(writer);
			}
			result = memoryStream.ToArray();
		}
		return result;
	}

	public static T ReadMessage<T>(byte[] buffer) where T : BaseServerMessage
	{
		T result = default(T);
		using (BinaryReader binaryReader = new BinaryReader(new MemoryStream(buffer)))
		{
			// Reflection needs T to have a public constructor that takes a BinaryReader, otherwise
			// this throws at run time.
			result = (T)Activator.CreateInstance(typeof(T), new object[]
			{
				binaryReader
			});
		}
		return result;
	}
}
