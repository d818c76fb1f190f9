using System.IO;

namespace ElveRo.PG5.DBxBinaryReaders
{
	/// <summary>
	/// Reads an uploaded data block: numbers are stored with the most significant byte first, as
	/// the controller keeps them. Reading past the end throws EndOfStreamException.
	/// </summary>
	public class DBxBinaryReader
	{
		private readonly Stream stream;

		public DBxBinaryReader(Stream stream)
		{
			this.stream = stream;
		}

		public Stream BaseStream
		{
			get { return stream; }
		}

		public long StreamLength
		{
			get { return stream.Length; }
		}

		public byte ReadByte()
		{
			int b = stream.ReadByte();
			if (b < 0)
			{
				throw new EndOfStreamException();
			}
			return (byte)b;
		}

		public ushort ReadUInt16()
		{
			return (ushort)((ReadByte() << 8) | ReadByte());
		}

		public uint ReadUInt32()
		{
			return ((uint)ReadUInt16() << 16) | ReadUInt16();
		}

		public byte[] ReadBytes(int count)
		{
			byte[] bytes = new byte[count];
			for (int i = 0; i < count; i++)
			{
				bytes[i] = ReadByte();
			}
			return bytes;
		}

		public void Close()
		{
			stream.Close();
		}
	}
}
