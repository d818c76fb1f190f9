/*
 * Writes the record format that RecReader reads. BeginRecord writes the type and a zero
 * placeholder for the length; the Wr methods append big-endian values and count their bytes;
 * EndRecord seeks back to patch the length and then returns to the end of the stream. Each
 * BeginRecord needs its EndRecord before the next record starts, because one offset field and one
 * length field serve every record. FileMode.Create replaces any existing file.
 */
using System.IO;

namespace ElveRo.PG5.SourceCodeCreater
{
  /// <summary>
  /// Record based binary file writer.
  /// </summary>
  internal class RecWriter
  {
    private BinaryWriter bw     = null;
    private long recLengthOffset;
    /// <summary>
    /// The length is a ushort, so a record longer than 65535 bytes would wrap around.
    /// </summary>
    private ushort recLength;

    public RecWriter(string sPath)
    {
      bw = new BinaryWriter(File.Open(sPath, FileMode.Create));
    }

    ~RecWriter()
    {
      Close();
    }

    public void Close()
    {
      if (bw == null)
        return;
      
      bw.Close();
      bw.Dispose();
      bw = null;
    }

    public void BeginRecord(int type)
    {
      bw.Write((byte)(type >> 8));
      bw.Write((byte)(type));

      // Make room for length
      recLengthOffset = bw.BaseStream.Position;
      bw.Write((byte)0);
      bw.Write((byte)0);

      // Counts the 4 header bytes, which matches RecReader's recLength - 4.
      recLength = 4; // For the length and type bytes
    }

    public void EndRecord()
    {
      // Seek back to fix the length field
      bw.BaseStream.Seek(recLengthOffset, SeekOrigin.Begin);
      // Writes the high byte first, the same order RdHeader reads.
      bw.Write((byte)(recLength >> 8));
      bw.Write((byte)(recLength));

      // Back to the end
      bw.BaseStream.Seek(0, SeekOrigin.End);
    }

    public void WrByte(int b)
    {
      // Only the low byte of the int is kept.
      bw.Write((byte)(b));
      recLength += 1;
    }

    public void WrWord(int w)
    {
      bw.Write((byte)(w >> 8));
      bw.Write((byte)(w));
      recLength += 2;
    }

    public void WrDword(int d)
    {
      bw.Write((byte)(d >> 24));
      bw.Write((byte)(d >> 16));
      bw.Write((byte)(d >> 8));
      bw.Write((byte)(d));
      recLength += 4;
    }
  }
}
