/*
 * Reads a big-endian record file in which each record has a 2-byte type, a 2-byte length that
 * counts the 4 header bytes, and then the payload. RdHeader sets RemainingLength, and each Rd
 * method lowers it by the bytes it reads, so callers loop while it is positive and SkipRecord
 * seeks past the rest. Close can be called more than once and is also run by the finalizer.
 */
using System.IO;

namespace ElveRo.PG5.SourceCodeCreater
{
  /// <summary>
  /// Record based binary file reader.
  /// </summary>
  internal class RecReader
  {
    private BinaryReader br  = null;
    private int recLength    = 0;
    private int recType      = 0;

    public RecReader(string sCfgPath)
    {
      // FileShare.ReadWrite lets other handles keep the file open for reading or writing while
      // this reader has it open.
      br = new BinaryReader(File.Open(sCfgPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
    }

    public int RemainingLength { get; private set; }

    ~RecReader()
    {
      Close();
    }

    public void Close()
    {
      if (br == null)
        return;

      br.Close();
      br.Dispose();
      br = null;
    }

    public int RdHeader()
    {
      try
      {
        // For example, the bytes 03 10 00 14 give type 0x310 and length 20, so RemainingLength
        // becomes 16.
        recType = (br.ReadByte() << 8) + br.ReadByte();
        recLength = (br.ReadByte() << 8) + br.ReadByte();
        RemainingLength = recLength - 4;
      }
      catch (EndOfStreamException)
      {
        Close();
        return -1;
      }

      return recType;
    }

    public int RdByte()
    {
      RemainingLength -= 1;
      return br.ReadByte();
    }

    public int RdWord()
    {
      RemainingLength -= 2;
      // The cast to short sign-extends, so the bytes FF FE read as -2.
      return (short)((br.ReadByte() << 8) + br.ReadByte());
    }

    public int RdDword()
    {
      RemainingLength -= 4;
      // The high byte is shifted by 24, so a value of 0x80000000 or above comes back as a negative
      // int.
      return (br.ReadByte() << 24) + (br.ReadByte() << 16)
        + (br.ReadByte() << 8) + br.ReadByte();
    }

    public void SkipRecord()
    {
      br.BaseStream.Seek(RemainingLength, SeekOrigin.Current);
    }
  }
}
