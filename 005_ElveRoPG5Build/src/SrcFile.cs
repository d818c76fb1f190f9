/*
 * Reads a text source file one line at a time, with transparent decoding for files whose extension
 * marks them as encrypted. Open reads and checks a 20-byte header and seeds a pseudo-random
 * generator. ReadNextLine then XORs each byte with that generator's output, expands run-length
 * sequences and updates running checksums. Once the data runs out, the totals are compared with
 * the header. Open must succeed before ReadNextLine, and Close or Dispose releases the stream so
 * that later reads return FILEREAD.
 */
using System;
using System.Text;
using System.IO;

namespace ElveRo.PG5.Build
{
    public class SrcFile : System.IDisposable
    {
        /// <summary>
        /// Code page 0 maps each decoded byte to a character through the system's default ANSI code
        /// page.
        /// </summary>
        protected System.Text.Encoding m_encoder =
            System.Text.Encoding.GetEncoding(0); //default ANSI code page

        /// <summary>
        /// One-byte scratch buffer reused by ConvertToChar, so that method is not reentrant across
        /// threads.
        /// </summary>
        protected byte[] m_byte = new byte[1];

        public SrcFile()
        {
        }

        /// <summary>
        /// Only the low 8 bits of ch are used; the byte is decoded with m_encoder and its first
        /// character is returned.
        /// </summary>
        public char ConvertToChar(int ch)
        {
            m_byte[0] = (byte) ch;
            return m_encoder.GetChars(m_byte)[0];
        }

        protected const uint SRXSIGNATURE = 0xF75B025C;

        protected struct SRXHEADER
        {
            public uint seed;
            public uint signature;
            public uint length;
            public uint crc;
            public uint bcc;
        }


        public string m_sFilePath;
        public int m_lineNumber;
        public bool m_bEncryptedFile;
        public long m_filePosition;

        protected FileStream m_stream;
        protected StringBuilder m_sb;
        protected int m_seed;
        protected SRXHEADER m_srxHeader;
        protected ushort m_crc;
        protected uint m_bcc;

        public bool IsOpen()
        {
            return (m_stream != null);
        }


        /// <summary>
        /// Linear congruential step that returns bits 16–31 of the new seed; for example, seed 0
        /// becomes 2531011, which returns 38. Callers keep only the low byte as the XOR key, so
        /// every byte read must consume exactly one call to stay in step.
        /// </summary>
        protected int nextRandom()
        {
            m_seed = m_seed*214013 + 2531011;
            return ((m_seed >> 16) & 0xFFFF);
        }

        ~SrcFile()
        {
            Dispose();
        }

        public void Dispose()
        {
            dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Clearing m_stream is what IsOpen and ReadNextLine test, so a closed object reports not
        /// open and refuses reads.
        /// </summary>
        protected void dispose(bool disposing)
        {
            if (disposing && m_stream != null)
            {
                m_stream.Close();
            }
            m_sFilePath = null;
            m_stream = null;
        }

        public BuildError Open(string sFilePath)
        {
            m_lineNumber = 0;
            m_filePosition = 0;
            // The decision is made only from the extension, before the file is opened.
            m_bEncryptedFile = IsEncryptedFile(sFilePath);
            m_bcc = 0;
            m_crc = 0;
            m_sb = new StringBuilder(600); //line length can be up to 600
            try
            {
                m_stream = new FileStream(sFilePath, FileMode.Open, FileAccess.Read);
                if (m_bEncryptedFile)
                {
                    Byte[] hBytes = new Byte[20];
                    m_stream.Read(hBytes, 0, 20);
                    // The seed is stored in plain form, while signature and length are XORed with
                    // it; crc and bcc are compared later without that XOR.
                    m_srxHeader.seed = (uint) BitConverter.ToInt32(hBytes, 0);
                    m_srxHeader.signature = (uint) BitConverter.ToInt32(hBytes, 4);
                    m_srxHeader.length = (uint) BitConverter.ToInt32(hBytes, 8);
                    m_srxHeader.crc = (uint) BitConverter.ToInt32(hBytes, 12);
                    m_srxHeader.bcc = (uint) BitConverter.ToInt32(hBytes, 16);
                    m_seed = (int) m_srxHeader.seed;
                    m_srxHeader.signature ^= (uint) m_seed;
                    m_srxHeader.length ^= (uint) m_seed;
                    if (m_srxHeader.signature != SRXSIGNATURE)
                    {
                        Close();
                        return BuildError.BADENCRYPTEDFILE;
                    }
                }
            }
            catch (Exception)
            {
                Close();
                return BuildError.FILEREAD;
            }
            // The path is kept only after a successful open.
            m_sFilePath = sFilePath;
            return BuildError.NONE;
        }


        public void Close()
        {
            dispose(true);
        }

        public BuildError ReadNextLine(ref string sLine)
        {
            sLine = null;
            if (m_stream == null)
            {
                return BuildError.FILEREAD;
            }
            try
            {
                // Byte offset where this line starts, including the header for encrypted files.
                m_filePosition = m_stream.Position;
                m_sb.Length = 0;
                while (true)
                {
                    int ch = m_stream.ReadByte();
                    if (ch == -1)
                    {
                        //End of file
                        if (m_sb.Length != 0)
                        {
                            // A final line without a terminator is returned first; the next call
                            // hits end of file with an empty buffer and returns NONE with sLine
                            // null, which marks the end.
                            break;
                        }
                        if (m_bEncryptedFile)
                        {
                            // Checksums are verified only once the whole file has been consumed,
                            // on that final empty read.
                            if (m_bcc != m_srxHeader.bcc || m_crc != m_srxHeader.crc)
                            {
                                return BuildError.BADENCRYPTEDFILE;
                            }
                        }
                        return BuildError.NONE;
                    }
                    if (m_bEncryptedFile)
                    {
                        ch ^= (byte) nextRandom();
                        // A decoded 0xFF is an escape. If the next decoded byte is also 0xFF, a
                        // literal 0xFF follows; otherwise it is a repeat count for the byte after
                        // it. For example, decoded FF 03 41 appends "AAA". A count of 0 appends
                        // nothing, and repeated characters never end a line.
                        if (ch == 0xFF)
                        {
                            //Ketten character or repeating character
                            ch = m_stream.ReadByte();
                            if (ch == -1)
                            {
                                //If End of file still exit from while loop
                                continue;
                            }
                            ch ^= (byte) nextRandom();
                            if (ch != 0xFF)
                            {
                                //Repeating character
                                int count = ch;
                                ch = m_stream.ReadByte();
                                if (ch == -1)
                                {
                                    //If End of file still exit from while loop						
                                    continue;
                                }
                                ch ^= (byte) nextRandom();
                                char c = ConvertToChar(ch);
                                for (int i = 0; i < count; i++)
                                {
                                    m_sb.Append(c);
                                }
                                continue;
                            }
                        }
                    }
                    // A zero byte ends the line without being stored, while 0x0A is stored and
                    // then ends the line.
                    if (ch == 0)
                    {
                        break;
                    }
                    m_sb.Append(ConvertToChar(ch));
                    if (ch == 0x0A)
                    {
                        //End of line 
                        break;
                    }
                    continue;
                }
                if (m_bEncryptedFile)
                {
                    //calculcate bcc and crc
                    for (int i = 0; i < m_sb.Length; i++)
                    {
                        // Checksums cover the decoded line text after run expansion, not the raw
                        // file bytes. For example, bcc 0 plus byte 0x41 gives 65, and then the
                        // rotate gives 130.
                        Byte b = Convert.ToByte(m_sb[i]);
                        m_bcc = m_bcc + b;
                        // Rotates left by one bit, carrying the top bit into bit 0.
                        m_bcc = (m_bcc >= 0x80000000) ? ((m_bcc << 1) | 1) : (m_bcc << 1);
                        m_crc = (ushort) LanverexLib.Crc16(m_crc, b);
                    }
                }
                sLine = m_sb.ToString();
                m_lineNumber++;
            }
            catch (Exception)
            {
                return BuildError.FILEREAD;
            }
            return BuildError.NONE;
        }

        /// <summary>
        /// Comparison is case-insensitive through ToLower, so ".SRX" also counts as encrypted.
        /// </summary>
        public static bool IsEncryptedFile(string sFilePath)
        {
            string sExt = System.IO.Path.GetExtension(sFilePath).ToLower();
            if (sExt == ".srx" ||
                sExt == ".syx" ||
                sExt == ".inx" ||
                sExt == ".lix" ||
                sExt == ".dex")
            {
                return true;
            }
            return false;
        }
    }
}
