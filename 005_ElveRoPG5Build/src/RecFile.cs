/*
    This implements classes for saving records (byte[]) plus their headers 
    (including the checksum) to a file. Which record is where in the file is
    random, determined by the order of writing. Records are not easily modified;
    RecFile cannot be used for databases.
*/


using System;
using System.IO;

namespace ElveRo.PG5.Build
{
    /// <summary>
    /// Writes and reads a file made of a four-byte file id, then records that each have a 20-byte
    /// header (id, type, flags, length, checksum) followed by their data. Create writes a text
    /// header record first and Open requires one. Each instance tracks its state in m_mode and
    /// m_loc. A call made in the wrong state goes through bug, which closes the file.
    /// </summary>
    public class RecFile
    {
        protected const string m_sFILEID = "Example Devices Ltd, Sample Street 1\n\0";
        /// <summary>
        /// Create writes this as the first four bytes of the file; Open also accepts the text id in
        /// m_sFILEID in its place.
        /// </summary>
        protected const uint m_dwFILEID = 1095319891;

        public enum FILETYPE
        {
            SD5     = 1,			    // on boot proj. disk; available on PCD
            SDF     = 2,    		    // file for download
            BKP     = 16,
            /// <summary>
            /// LAST1 takes 17, one past BKP, and Create refuses any file type at or above it.
            /// </summary>
            LAST1     ,

            ANY     = -1,		        // ..for open
            UNKNOWN = -2,		        // ..easier
        }

        public enum RECTYPE
        {  
            HEADER = 0,

            SDF_INFO  = 1,
            SDF_5HWFILE,
            SDF_PCDFILE,
            SDF_DNLDFILES,

            BKP_PCDINFO = 16,       // same as FILETYPE.BKP
            BKP_MEMHEADER,
            BKP_SBUSHEADER,
            BKP_EXTMEMHEADER,
            BKP_EXTENDEDHEADER,
            BKP_PASSWORD,
            BKP_CODESEG,
            BKP_TEXTSEG,
            BKP_DATASEG,
            BKP_DBXSEG,     
            BKP_EMISEG,
            BKP_REGISTERS,
            BKP_FLAGS,
            BKP_TMRCTRS,

            XXX_XXX = 64,
            /// <summary>
            /// LAST1 takes 65, one past XXX_XXX.
            /// </summary>
            LAST1     ,

            NEXT    = -1,       // ..for find
            UNKNOWN = -2,       // ..easier
        }

        /// <summary>
        /// Bit values: Dump tests them with &amp;, and TEXT is tested before ZIPFILE.
        /// </summary>
        public enum RECFLAG
        {
            TEXT    = 1,
            ZIPFILE = 2,
        };

        protected const uint m_dwRECHEADERID = 0x2A2A2A2A;          // ****

        /// <summary>
        /// On disk this is five 4-byte little-endian values in field order, 20 bytes, with the
        /// enums written as int.
        /// </summary>
        public struct RECHEADER
        {		                // length same as RECHEADERINFO except maybe padding
            public uint		   HeaderID;
            public RECTYPE     RecType;
            public RECFLAG     Flags;
            public uint        DataLength;
            public uint        DataChecksum;
        }

        protected string m_sFilePath;
        /// <summary>
        /// These fields hold the header record's values; Create sets them directly and Open parses
        /// them from the file.
        /// </summary>
        protected FILETYPE m_fileType;
        protected uint m_version;
        protected DateTime m_creationTime;
        protected string m_sCreationTime;
        protected string m_sDescription;

        /// <summary>
        /// Length taken once at Open; FindNextRec treats it as the end of data, and appending does
        /// not update it.
        /// </summary>
        protected long m_fileSize;
        protected FileStream m_fileStream;
        protected BinaryWriter m_binWriter;
        protected BinaryReader m_binReader;

        protected enum MODE
        {
            CLOSED,
            READ,
            WRITE,
        }
        /// <summary>
        /// CLOSED after clearData, READ after a plain Open, WRITE after Create or an append Open.
        /// </summary>
        protected MODE m_mode;

        /// <summary>
        /// ONHDR: stream at a record header; ONDATA: header handled, no data yet; INDATA: part of
        /// the data read; ONCSUM: all data read, checksum not yet checked; UNKNOWN: after
        /// resetSeek.
        /// </summary>
        protected enum LOC
        {
            UNKNOWN,
            ONHDR,
            ONDATA,
            INDATA,
            ONCSUM,
        }
        protected LOC m_loc;
        /// <summary>
        /// Start of the header record, just after the file id, whichever id form Open matched;
        /// Rewind returns here.
        /// </summary>
        protected long m_recZeroPos;    
        /// <summary>
        /// Start of the record after the current one, set by FindNextRec; -1 after resetSeek.
        /// </summary>
        protected long m_nextRecPos;

        protected bool m_bUseExceptions;
        /// <summary>
        /// clearData does not reset this, so GetErrMsg still returns the message after error has
        /// closed the file.
        /// </summary>
        protected string m_sErrMsg;

        protected RECHEADER m_recHeader;
        /// <summary>
        /// Header position of the record being written, kept so WriteRecEnd can go back and patch
        /// it.
        /// </summary>
        protected long m_recHeaderPos;
        protected uint m_nBytes;
        /// <summary>
        /// Running checksum of the current record, seeded with 0xFFFFFFFF and inverted at the end.
        /// </summary>
        protected uint m_checksum;


        /// <summary>
        /// With bUseExceptions set, each error closes the file and then rethrows; otherwise methods
        /// return false and GetErrMsg holds the message.
        /// </summary>
        public RecFile( bool bUseExceptions )
        {
            clearData();
            m_sFilePath = null;
            m_sErrMsg = null;
            m_bUseExceptions = bUseExceptions;
        }

        ~RecFile()
        {
            Close();
        }

        //*** Get ***

        public bool GetFileType( out FILETYPE FileType )
        {
            FileType = FILETYPE.UNKNOWN;
            if (!isOpen()) return false;

            FileType = m_fileType;
            return true;
        }

        public bool GetVersion( out uint Version )
        {
            Version = 0;
            if (!isOpen()) return false;

            Version = m_version;
            return true;
        }

        public bool GetCreationTime( out string CreationTime )
        {
            CreationTime = null;
            if (!isOpen()) return false;

            CreationTime = m_sCreationTime;
            return true;
        }

        /// <summary>
        /// Gives DateTime(0) when the file is closed or when Open could not parse the stored time.
        /// </summary>
        public bool GetCreationTime( out DateTime CreationTime )
        {
            CreationTime = m_creationTime;
            return isOpen();
        }

        public bool GetDesc( out string sDescription )
        {
            sDescription = m_sDescription;
            return isOpen();
        }

        public bool GetRecHeader( out RECHEADER RecHeader )
        {
            RecHeader = m_recHeader;
            // Valid only between FindNextRec or ReadRecBegin and the end of the data; after
            // ReadRec the location is ONHDR, so this fails and bug closes the file.
            if (m_loc != LOC.ONDATA && m_loc != LOC.INDATA) { bug("GetRecHeader"); return false; }
            return true;
        }

        public bool GetRecType( out RECTYPE RecType )
        {
            RecType = RECTYPE.UNKNOWN;
            if (m_loc != LOC.ONDATA && m_loc != LOC.INDATA) { bug("GetRecType"); return false; }

            RecType = m_recHeader.RecType;
            return true;
        }

        public long GetRecFilePointer()
        { // important: can only be used while writing, before WriteRecBegin
            if (m_mode != MODE.WRITE || m_loc != LOC.ONHDR) { bug("GetRecFilePointer"); return -1; }

            // The value can later be passed to SeekToRecord to return to this record.
            return m_fileStream.Position;
        }

        public string GetErrMsg()
        {
            return m_sErrMsg;
        }

        //*** Open/Close/Create ***

        public bool Create( string sFilePath, FILETYPE FileType, uint Version, string sDescription ) 
        {
            if (m_fileStream != null || m_mode != MODE.CLOSED || FileType >= FILETYPE.LAST1) { bug("Create"); return false; }
            clearData();
            m_sFilePath = Path.GetFullPath( sFilePath );

            try	
            {
                // FileMode.Create truncates an existing file; a reader is made too because
                // WriteRecEnd reads the header back.
                m_fileStream = new FileStream( m_sFilePath, FileMode.Create, FileAccess.ReadWrite );
                m_binWriter = new BinaryWriter( m_fileStream );
                m_binReader = new BinaryReader( m_fileStream );
                m_mode = MODE.WRITE;

                m_binWriter.Write( m_dwFILEID );

                m_creationTime = DateTime.Now;   
                // A fixed culture, so that Open's DateTime.Parse with the same culture reads the
                // text back.
                System.IFormatProvider fmt = new System.Globalization.CultureInfo("en-GB");
                m_sCreationTime = m_creationTime.ToString("G", fmt);
                m_fileType = FileType;
                m_version = Version;
                m_sDescription = sDescription == null ? "" : sDescription;
                m_loc = LOC.ONHDR;

                // Example: SDF, version 3, description "abc" gives "2\n3\n<time>\nabc\n\0", which
                // Open splits into five parts; a description containing \n yields more parts and
                // Open rejects the file.
                string s = String.Format( "{0}\n{1}\n{2}\n{3}\n\0", (int) FileType, Version, m_sCreationTime, sDescription );
                // Convert.ToByte throws for a char above 255; the catch calls error, which deletes
                // the file because the mode is already WRITE.
                byte[] data = ConvertStringToByteArray(s);
                return WriteRec( RECTYPE.HEADER, RECFLAG.TEXT, data, (uint) data.Length );
            }
            catch (Exception e) { error(e); return false; }
        }

        public bool Open( string sFilePath, FILETYPE FileType, bool bAppend ) 
        {
            if (m_fileStream != null || m_mode != MODE.CLOSED) { bug("Open"); return false; }
            clearData();
            m_sFilePath = Path.GetFullPath( sFilePath );

            try
            {
                if (bAppend)
                {
                    // Only appending needs write access, so only this branch creates a writer.
                    m_fileStream = new FileStream( m_sFilePath, FileMode.Open, FileAccess.ReadWrite );
                    m_binWriter = new BinaryWriter( m_fileStream );
                }
                else
                {
                    m_fileStream = new FileStream( m_sFilePath, FileMode.Open, FileAccess.Read );
                }
                m_binReader = new BinaryReader( m_fileStream );
                // The mode stays READ while appending until the header has been checked, so a
                // failure here does not delete the existing file.
                m_mode = MODE.READ;

                uint u = (uint) m_binReader.ReadInt32();
                // When the first four bytes differ, the code rewinds and compares m_sFILEID.Length
                // bytes as text. If the last of these bytes is 0x1A, it is replaced by the next
                // byte of the file, which moves the stream one byte further. A shorter file makes
                // the indexing throw, and the outer catch handles it.
                if (u != m_dwFILEID)
                { 
                    seek( 0, SeekOrigin.Begin );
                    byte[] data = m_binReader.ReadBytes(m_sFILEID.Length);
                    if (data[m_sFILEID.Length-1] == 0x1A)
                    {
                        byte[] temp = m_binReader.ReadBytes(1);
                        data[m_sFILEID.Length-1] = temp[0];
                    }
                    string s = ConvertByteArrayToString(data);
                    if (m_sFILEID != s) { error("Invalid format"); return false;}
                }
                m_loc = LOC.ONHDR;

                m_recZeroPos = m_fileStream.Position;
                m_fileSize = m_fileStream.Length;

                string sHeaderData = null;

                if (!readHeader()) return false;
                // The header data is read without a checksum check.
                byte[] data2 = m_binReader.ReadBytes( (int) m_recHeader.DataLength );
                sHeaderData = ConvertByteArrayToString(data2);

                string[] s2 = System.Text.RegularExpressions.Regex.Split( sHeaderData, "\n" );
                // Splitting on \n must give exactly type, version, time, description and a lone
                // "\0"; a non-numeric type or version makes Convert throw into the outer catch.
                if (s2.Length != 5 || s2[4] != "\0") { error("Invalid format"); return false; }
                m_fileType = (FILETYPE) System.Convert.ToInt32(s2[0]);
                m_version  = (uint) System.Convert.ToInt32(s2[1]);
                m_sCreationTime = s2[2];
                IFormatProvider culture = new System.Globalization.CultureInfo("en-GB");
                try
                {
                    // A parse failure leaves m_creationTime at DateTime(0) from clearData, while
                    // m_sCreationTime keeps the stored text.
                    m_creationTime = DateTime.Parse( s2[2], culture );
                    if (m_creationTime.Year < 100) m_creationTime.AddYears( 2000 );
                }
                catch (Exception)
                {
                }
                m_sDescription = s2[3];
                // ANY skips the type check; a mismatch goes through error, which closes the file.
                if (FileType != FILETYPE.ANY && m_fileType != FileType)
                { 
                    error("Wrong file type");
                    return false;
                }

                if (bAppend)
                {
                    // New records go after the last existing one.
                    m_fileStream.Seek(0, SeekOrigin.End);
                    m_mode = MODE.WRITE;
                }
                // The stream now sits at the first record after the header, or at the end when
                // appending.
                m_loc = LOC.ONHDR; 
                return true;
            }
            catch (Exception e) { error(e); }

            return false;
        }

        /// <summary>
        /// Closes the reader, writer and stream. A failure returns false, but the state is cleared
        /// anyway, so the instance can Create or Open again.
        /// </summary>
        public bool Close()
        {
            bool b = true;
            try
            {
                if (m_binReader != null) m_binReader.Close();
                if (m_binWriter != null) m_binWriter.Close();
                if (m_fileStream != null) m_fileStream.Close();
            }
            catch (Exception)
            { 
                b = false;
            }
            clearData();
            return b;
        }

        //*** Navigate ***

        public bool FindNextRec( RECTYPE RecType )
        {
            if (m_fileStream == null || m_mode != MODE.READ) { bug("FindNextRec"); return false; }

            for (;;)
			{
                // After a FindNextRec without a read, the location is ONDATA, so this seek skips
                // the unread data. After ReadRecEnd the location is ONHDR and the stream already
                // sits at the next header, so no seek is made.
                if (m_loc != LOC.ONHDR) if( !seek( m_nextRecPos, SeekOrigin.Begin )) goto seekerror;
                // A clean end returns false without an error and leaves the file open.
                if (m_fileStream.Position >= m_fileSize) return false;

                if (!readHeader()) goto seekerror;

                m_checksum = 0xFFFFFFFF;
                // Example: header at 100, so after readHeader the position is 120; with DataLength
                // 30 the next record starts at 150.
                m_nextRecPos = m_fileStream.Position + m_recHeader.DataLength;
                if (m_nextRecPos > m_fileSize) { error("Invalid format"); goto seekerror; }

                // Records of another type are skipped by looping; their location is ONDATA, so the
                // next pass seeks past their data.
                if (RecType == RECTYPE.NEXT || m_recHeader.RecType == RecType) break;
            }
			return true;    // found it

            seekerror:	
            resetSeek();    
            return false;
        }

        /// <summary>
        /// Unlike after Open, the first FindNextRec(NEXT) after this returns the HEADER record
        /// itself.
        /// </summary>
        public bool Rewind()
        {
            return seek( m_recZeroPos, SeekOrigin.Begin );
        }

        public bool SeekToRecord( long RecFilePointer )
        {
            // seek sets ONHDR, so FindNextRec reads the header at RecFilePointer directly instead
            // of jumping to m_nextRecPos; the pointer must be a header start, such as
            // GetRecFilePointer returned, or readHeader fails.
            if (!isReading()) return false;

            if( !seek( RecFilePointer, SeekOrigin.Begin )) return false;
            return FindNextRec( RECTYPE.NEXT );
        }

        //*** Read ***
        //***(record interrupt/continue)***

        public bool ReadRec( out byte[] Data ) 
        {
            Data = null;
            if (!ReadRecBegin()) return false;
            // Reads the whole data in one chunk, so ReadRecEnd is reached at ONCSUM.
            if (!ReadRecData( out Data, m_recHeader.DataLength )) return false;
            return ReadRecEnd();
        }

        public bool ReadRecBegin()
        {
            if (m_fileStream == null || m_mode != MODE.READ) { bug("ReadRecBegin1"); return false; }
            // Reading the header here lets ReadRec start at a record header without FindNextRec.
            if (m_loc == LOC.ONHDR && !readHeader()) return false;
            if (m_loc != LOC.ONDATA && m_loc != LOC.INDATA) { bug("ReadRecBegin2"); return false; }

            m_nBytes = 0;
            m_checksum = 0xFFFFFFFF;
            return true;
        }

        public bool ReadRecData( out byte[] Data, uint nBytes ) 
        {
            Data = null;
            if (m_mode != MODE.READ || 
                (m_loc != LOC.ONDATA && m_loc != LOC.INDATA) || 
                (m_nBytes + nBytes) > m_recHeader.DataLength) { bug("ReadRecData1"); return false; }

            try
            {
                Data = m_binReader.ReadBytes( (int) nBytes );
            }
            catch (Exception e) { error(e); return false; }

            // ReadBytes returns fewer bytes at the end of the stream instead of throwing.
            if ((long) Data.Length != nBytes) { error("Unexpected end of file"); return false; }

            m_checksum = LanverexLib.Crc32Partial( m_checksum, Data, (int) nBytes );

            m_nBytes += nBytes;
            // Example: DataLength 10, reading 4 gives INDATA, then reading 6 gives ONCSUM; reading
            // 0 bytes from an empty record goes straight to ONCSUM.
            m_loc = (m_nBytes == m_recHeader.DataLength) ? LOC.ONCSUM : LOC.INDATA;  
            return true;
        }

        public bool ReadRecEnd() 
        {
            if (m_mode != MODE.READ || m_loc != LOC.ONCSUM) { bug("ReadRecEnd"); return false; }

            // For an empty record, 0xFFFFFFFF ^ 0xFFFFFFFF is 0, which matches the zero that
            // WriteRecBegin left in place.
            m_checksum = (uint) m_checksum ^ 0xFFFFFFFF;
            if (m_recHeader.DataChecksum != (uint) m_checksum) { error("Invalid CRC"); return false; }
            
            m_loc = LOC.ONHDR;
            return true;
        }

        //*** Write ***
        //***(record interrupt/continue)***

        public bool WriteRec( RECTYPE RecType, RECFLAG Flags, byte[] Data, uint DataLength )
        {
            if (!WriteRecBegin( RecType, Flags )) return false;
            if (!WriteRecData( Data, DataLength )) return false;
            return WriteRecEnd();
        }

        public bool WriteRecBegin( RECTYPE RecType, RECFLAG Flags ) 
        {
            if (m_mode != MODE.WRITE || m_loc != LOC.ONHDR) { bug("WriteRecBegin"); return false; }

            // The header is written with zero length and checksum as placeholders; WriteRecEnd
            // fills them in once the data is known.
            m_recHeaderPos = m_fileStream.Position;
            m_recHeader.HeaderID = m_dwRECHEADERID; 
            m_recHeader.RecType = RecType;
            m_recHeader.Flags = Flags;
            m_recHeader.DataLength = 0;
            m_recHeader.DataChecksum = 0;

            try
            {
                m_binWriter.Write( m_recHeader.HeaderID );
                m_binWriter.Write( (int) m_recHeader.RecType );
                m_binWriter.Write( (int) m_recHeader.Flags );
                m_binWriter.Write( m_recHeader.DataLength);
                m_binWriter.Write( m_recHeader.DataChecksum );
            }
            catch (Exception e) { error(e); return false; }

            m_checksum = 0xFFFFFFFF;
            m_nBytes = 0;
            m_loc = LOC.ONDATA;
            return true;
        }

        public bool WriteRecData( byte[] Data, uint nBytes ) 
        {
            if (m_mode != MODE.WRITE || m_loc != LOC.ONDATA) { bug("WriteRecData"); return false; }
            // Null or zero-length data is a no-op, so the record stays open for more data.
            if (Data == null || nBytes == 0) return true;

            try
            {
                m_binWriter.Write( Data, 0, (int) nBytes );
            }
            catch (Exception e) { error(e); return false; }

            m_checksum = LanverexLib.Crc32Partial( m_checksum, Data, (int) nBytes );
            m_nBytes += nBytes;
            return true;
        }

        public bool WriteRecEnd() 
        {
            if (m_mode != MODE.WRITE || m_loc != LOC.ONDATA) { bug("WriteRecEnd"); return false; }

            // With no data written, the zero placeholders stay, which ReadRecEnd accepts for an
            // empty record.
            if (m_nBytes > 0) 
            {
                try
                {
                    // Reading the first three fields back confirms the stream is at this header,
                    // and leaves it 12 bytes in, at DataLength, where the two writes go;
                    // BinaryWriter.Seek takes an int, so header positions must fit in int.
                    m_binWriter.Seek( (int) m_recHeaderPos, SeekOrigin.Begin );
                    uint recID = m_binReader.ReadUInt32();
                    RECTYPE recType = (RECTYPE) m_binReader.ReadUInt32();
                    RECFLAG recFlags = (RECFLAG) m_binReader.ReadUInt32();
                    if (recID != m_dwRECHEADERID || recType != m_recHeader.RecType || recFlags != m_recHeader.Flags) 
                    { error("Seek error"); return false; }

                    m_recHeader.DataLength = m_nBytes;
                    m_recHeader.DataChecksum = m_checksum ^ 0xFFFFFFFF;
                    m_binWriter.Write (m_recHeader.DataLength);
                    m_binWriter.Write (m_recHeader.DataChecksum);
                    // Returns to the end so the next WriteRecBegin appends after this record.
                    m_binWriter.Seek( 0, SeekOrigin.End );
                }
                catch (Exception e) { error(e); return false; }
            }
            m_loc = LOC.ONHDR;
            return true;
        }

        //*** internal ***

        protected bool seek( long Offset, SeekOrigin Origin )
        {
            resetSeek();
            try
            {
                m_fileStream.Seek( Offset, Origin );
            }
            catch (Exception e) { error(e); return false; }

            m_loc = LOC.ONHDR;
            return true;
        }

        /// <summary>
        /// This leaves m_sFilePath, m_sErrMsg, m_recZeroPos and m_bUseExceptions as they are.
        /// </summary>
        protected void clearData()
        {

            m_fileType = FILETYPE.UNKNOWN;
            m_version = 0;
            m_creationTime = new DateTime(0);
            m_sDescription = null;
            m_fileStream = null;
            m_binWriter = null;
            m_binReader = null;

            m_fileSize = 0;
            m_mode = MODE.CLOSED;
            resetSeek();
        }   

        protected void resetSeek()
        {
            m_loc = LOC.UNKNOWN;
            m_nBytes = 0;
            m_checksum = 0xFFFFFFFF;
            m_recHeaderPos = -1;
            m_nextRecPos = -1;
            m_recHeader.HeaderID = 0;
            m_recHeader.RecType = RECTYPE.UNKNOWN;
            m_recHeader.Flags = 0;
            m_recHeader.DataLength = 0;
            m_recHeader.DataChecksum = 0;
        }

        /// <summary>
        /// Every error closes the file. A file open for writing, including one opened to append once
        /// Open has checked it, is deleted before close, since m_mode is still WRITE at that point.
        /// </summary>
        protected void error( System.Exception e )
        {
            m_sErrMsg = e.Message;
            if (m_mode == MODE.WRITE) 
            {
                try 
                {
                    File.Delete( m_sFilePath );         // ignore errors
                }
                catch (Exception) { }
            }                                           
            Close();                

            if (m_bUseExceptions) throw e;
        }

        protected void error( string sMessage )
        {
            error( new IOException( sMessage ));
        }

        /// <summary>
        /// Misuse goes through error, so it also closes the file, deletes it while writing, and
        /// throws when exceptions are on.
        /// </summary>
        protected void bug( string sMessage )
        {
            error("Internal Error in class RecFile: " + sMessage );
        }

        protected bool isOpen()
        {
            // The getters call this, so asking a closed instance also sets m_sErrMsg.
            if (m_fileStream == null) { bug( "isOpen" ); return false; }
            return true;
        }

        protected bool isReading()
        {
            if (m_fileStream == null || m_mode != MODE.READ) { bug("isReading"); return false; }
            return true;
        }

        protected bool isWriting()
        {
            if (m_fileStream == null || m_mode != MODE.WRITE) { bug("isWriting"); return false; }
            return true;
        }

        /// <summary>
        /// Writes one byte per char, with no length prefix or terminator.
        /// </summary>
        protected bool writeString( string str )
        {
            byte[] data = ConvertStringToByteArray(str);

            try
            {
                m_binWriter.Write(data, 0, data.Length);
            }
            catch (System.Exception e) { error(e); return false; }
            return true;
        }

        /// <summary>
        /// Reads the five fields in the order WriteRecBegin writes them; a stream with fewer than
        /// 20 bytes left throws, and error handles it.
        /// </summary>
        protected bool readHeader()
        {
			if (m_loc != LOC.ONHDR) { bug("readHeader"); return false; }

            try
			{
                m_recHeader.HeaderID = (uint) m_binReader.ReadInt32();
		        m_recHeader.RecType = (RECTYPE) m_binReader.ReadInt32();
                m_recHeader.Flags = (RECFLAG) m_binReader.ReadInt32();
		        m_recHeader.DataLength = (uint) m_binReader.ReadInt32();
                m_recHeader.DataChecksum = (uint) m_binReader.ReadInt32();
			}
			catch (Exception e) 
            { 
                error(e); 
                return false; 
            }
			// Only the id is checked here; FindNextRec checks the length against the file size and
			// ReadRecEnd checks the checksum.
			if (m_recHeader.HeaderID != m_dwRECHEADERID)
			{ 
				error( "Invalid record header" );
				return false; 
			}

			m_loc = LOC.ONDATA;
			return true;
        }

        /// <summary>
        /// Each byte becomes the char with the same code 0 to 255; ConvertStringToByteArray is the
        /// inverse.
        /// </summary>
        protected string ConvertByteArrayToString( byte[] data )
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder( data.Length );
            sb.Length = data.Length;
            for( int i=0 ; i<data.Length ; i++ )
            {
                sb[i] = System.Convert.ToChar(data[i]);
            }
            return sb.ToString();
        }

        protected byte[] ConvertStringToByteArray( string str )
        {
            byte[] data = new byte[str.Length];
            for( int i=0 ; i<str.Length ; i++ )
            {
                // Convert.ToByte(char) throws OverflowException for codes above 255.
                data[i] = System.Convert.ToByte(str[i]);
            }
            return data;
        }

        //*** utility functions ***

        public bool Verify( string sFilePath, FILETYPE FileType )
        {
            bool rc = true;

            try
            {
                // Uses this instance, so any file it already has open makes Open report a bug.
                if (!Open( sFilePath, FileType, false )) return false;

                RECHEADER RecHeader;
                byte[] Data;
                while (FindNextRec( RECTYPE.NEXT ))
                {
                    if (!GetRecHeader( out RecHeader )) { rc = false; goto done; }
                    // Reading every record in full makes ReadRecEnd check each checksum.
                    if (!ReadRec( out Data )) { rc = false; goto done; };
                }
                // FindNextRec returns false both at the end and on an error; only an error closes
                // the file, so a null stream marks failure.
                if (m_fileStream == null) rc = false;
            }
            catch (Exception)
            { 
                rc = false;
            }

            done:
            Close();
            return rc;
        }

        public bool Dump( string sInPath, string sOutPath )
        {
            // The inner RecFile throws, so a corrupt record aborts the whole dump through the
            // catch below, which returns false.
            bool bUseExceptions = m_bUseExceptions;
            byte[] linefeed = new byte[1] { 0x0A };                     // unicode 0x0A just works on Windows

            try
            {
	            FileStream outFileStream = new FileStream( sOutPath, FileMode.Create, FileAccess.Write );
                RecFile sdfFile = new RecFile( true );
		        // The result is not checked, because the inner instance throws on failure and the
		        // catch below takes over.
		        sdfFile.Open( sInPath, FILETYPE.ANY, false );
                int  nRecords = 0;
                while (sdfFile.FindNextRec(RECTYPE.NEXT))
                {
                    RECHEADER recHeader;
                    sdfFile.GetRecHeader( out recHeader );

                    string s = string.Format( "Record {0}: Type={1} ({2}), Flags={3}, Length={4}, Csum=0x{5}\n",
                                    nRecords, recHeader.RecType, (uint) recHeader.RecType, recHeader.Flags,
                                    recHeader.DataLength, recHeader.DataChecksum.ToString("X8") );
                    byte[] data = ConvertStringToByteArray(s);
			        outFileStream.Write( data, 0, data.Length );
    
                    byte[] recData;
                    sdfFile.ReadRec( out recData ); 
                    // TEXT is tested first, so a record with both flags is dumped as text.
                    if ((recHeader.Flags & RECFLAG.TEXT) != 0)
                    {
                        if (recData.Length > 0)
			            {
				            outFileStream.Write( recData, 0, recData.Length );
				            // The HEADER record ends in '\0', so it always gets a linefeed added
				            // here.
				            if (recData[recData.Length-1] != 0x0A)
					            outFileStream.Write( linefeed, 0, 1 );
		                }
                    }
			        else if ((recHeader.Flags & RECFLAG.ZIPFILE) != 0)
			        {
                        data = ConvertStringToByteArray( "<<<zip file>>>\n" );
				        outFileStream.Write( data, 0, data.Length );
			        }
			        else
			        {
				        // Each hex line holds an 8-digit offset, up to 16 bytes as "XX ", then
				        // their printable chars; a 20-byte record gives lines at 00000000 and
				        // 00000010, the second holding 4 bytes.
				        System.Text.StringBuilder outStr = new System.Text.StringBuilder(100,100);
				        System.Text.StringBuilder lineStr = new System.Text.StringBuilder(30,30);
				        for ( int incr=0 ; incr<recData.Length ; )
				        {
					        outStr.Length = 0;
					        lineStr.Length = 0;
					        outStr.Append( incr.ToString( "X8" ));
					        outStr.Append( "  " );
					        for (int i=0 ; i<16 && incr<recData.Length ; i++)
					        {
						        byte b = recData[incr];
						        outStr.Append( b.ToString( "X2" ));
						        outStr.Append( " " );
						        char ch = System.Convert.ToChar( b );
						        if (b < 32 || b > 126) ch = '.';
						        lineStr.Append( ch );
						        incr++;
					        }
					        // 58 = 8 offset digits + 2 spaces + 16 × 3, so a short last line keeps
					        // the character column aligned.
					        while (outStr.Length < 16*3+10)
						        outStr.Append( ' ' );
                            outStr.Append( "  " );
                            outStr.Append( lineStr );
					        outStr.Append( '\n' );
                            data = ConvertStringToByteArray( outStr.ToString() );
					        outFileStream.Write( data, 0, data.Length );
				        }
			        }
                    // An empty line separates records.
                    outFileStream.Write( linefeed, 0, 1 );
			        nRecords++;
		        }
		        sdfFile.Close();
		        outFileStream.Close();
            }
	        catch ( Exception e ) { m_bUseExceptions = false; error(e); m_bUseExceptions = bUseExceptions; return false; }

	        return true;
        }

    }	// class RecFile
}       // namespace
