/*
 * Parses one text line in Motorola S-record format into its fields and verifies its checksum. The
 * string constructor runs the steps in a fixed order. The record type comes first, since it fixes
 * the address width. The byte count comes next, since it sizes the raw bytes and locates the
 * checksum. Then come the address, raw bytes, payload and checksum, and the stored checksum is
 * finally compared with one recomputed from the raw bytes. All fields are also settable XML-mapped
 * properties, which XmlSerializer fills after calling the parameterless constructor.
 */
namespace Dratalix.CS.ServiceApp
{
    #region Using

    using System;
    using System.Xml.Serialization;

    #endregion Using

    public class SRecordLine
    {
        #region Constants

        private const char cSTART_CODE                      = 'S';

        private const char cRECORD_TYPE_S0                  = '0';
        private const char cRECORD_TYPE_S1                  = '1';
        private const char cRECORD_TYPE_S2                  = '2';
        private const char cRECORD_TYPE_S3                  = '3';
        private const char cRECORD_TYPE_S5                  = '5';
        private const char cRECORD_TYPE_S7                  = '7';
        private const char cRECORD_TYPE_S8                  = '8';
        private const char cRECORD_TYPE_S9                  = '9';

        /// <summary>
        /// Character positions in a line: 'S' at 0, the type digit at 1, the byte count at 2 and 3,
        /// and the address from 4 on.
        /// </summary>
        private const int nINDEX_RECORD_TYPE                = 1;
        private const int nINDEX_BYTE_COUNT                 = 2;
        private const int nINDEX_ADDRESS                    = 4;

        /// <summary>
        /// Each byte is written as two hex characters, so every character length used below is a
        /// byte count times two.
        /// </summary>
        private const int nNUMBER_OF_CHARS_PER_BYTE         = 2;

        private const int nLENGTH_RECORD_TYPE               = 1;
        private const int nLENGTH_BYTE_COUNT                = 2;
        /// <summary>
        /// Address widths are counted in hex characters: 4, 6 and 8 for 16-, 24- and 32-bit
        /// addresses.
        /// </summary>
        private const int nLENGTH_ADDRESS_16_BIT            = 4;
        private const int nLENGTH_ADDRESS_24_BIT            = 6;
        private const int nLENGTH_ADDRESS_32_BIT            = 8;
        private const int nLENGTH_CHECKSUM                  = 2;

        /// <summary>
        /// Placeholder checksum set by the parameterless constructor; the parsing constructor
        /// replaces it with the value read from the line.
        /// </summary>
        private const byte bINVALID_CHECKSUM                = 0xFF;

        private const int nCONVERT_FROM_BASE_HEX            = 16;

        #endregion Constants

        #region Member

        /// <summary>
        /// Bytes covered by the checksum: the byte count byte, the address bytes and the data
        /// bytes, but not the checksum byte itself.
        /// </summary>
        private byte[]              m_abRawData;
        private string              m_sStartCode;
        private EnumRecordType      m_eRecordType;
        /// <summary>
        /// Value of the byte count field, i.e. the number of address, data and checksum bytes after
        /// it; it equals the length of m_abRawData.
        /// </summary>
        private int                 m_iByteCount;
        private UInt32              m_dwAddress;
        /// <summary>
        /// Payload only: m_abRawData without its leading byte count and address bytes.
        /// </summary>
        private byte[]              m_abData;
        private byte                m_bChecksum;

        #endregion Member

        #region Properties

        [XmlElement("RawData", DataType = "hexBinary")]
        public byte[] RawData
        {
            get { return m_abRawData; }
            set { m_abRawData = value; }
        }

        [XmlElement("StartCode")]
        public string StartCode
        {
            get { return m_sStartCode; }
            set { m_sStartCode = value; }
        }

        [XmlElement("RecordType")]
        public EnumRecordType RecordType
        {
            get { return m_eRecordType; }
            set { m_eRecordType = value; }
        }

        [XmlElement("ByteCount")]
        public int ByteCount
        {
            get { return m_iByteCount; }
            set { m_iByteCount = value; }
        }

        [XmlElement("Address")]
        public UInt32 Address
        {
            get { return m_dwAddress; }
            set { m_dwAddress = value; }
        }

        [XmlElement("Data", DataType = "hexBinary")]
        public byte[] Data
        {
            get { return m_abData; }
            set { m_abData = value; }
        }

        [XmlElement("Checksum")]
        public byte Checksum
        {
            get { return m_bChecksum; }
            set { m_bChecksum = value; }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Leaves RawData and Data null and RecordType Invalid until a parse or XmlSerializer fills
        /// them.
        /// </summary>
        public SRecordLine()
        {
            this.m_abRawData = null;
            this.m_sStartCode = cSTART_CODE.ToString();
            this.m_eRecordType = EnumRecordType.Invalid;
            this.m_iByteCount = 0;
            this.m_dwAddress = 0;
            this.m_abData = null;
            this.m_bChecksum = bINVALID_CHECKSUM;
        }

        /// <summary>
        /// Worked example: "S104123401B4" gives type Data16, byte count 4, address 0x1234, raw
        /// bytes 04 12 34 01, data 01 and checksum 0xB4, which matches the computed value. Length
        /// is never checked. A line shorter than its byte count claims makes Substring throw
        /// ArgumentOutOfRangeException, and non-hex digits make Convert throw FormatException.
        /// Characters after the checksum, such as a trailing newline, are ignored.
        /// </summary>
        public SRecordLine(string _sSRecordLine) : this()
        {
            // check argument(s)
            if (_sSRecordLine == null)
            {
                throw new ArgumentNullException(String.Format("Argument is not valid. ['{0}' must not be 'null']", nameof(_sSRecordLine)));
            }

            if (String.Empty == _sSRecordLine)
            {
                throw new ArgumentException(String.Format("Argument is not valid. ['{0}' must not be empty]", nameof(_sSRecordLine)));
            }

            // check whether the code line is a valid srac record line
            if (!this.IsRecordValid(_sSRecordLine))
            {
                throw new ArgumentException(String.Format("Argument is not valid. ['{0}' has invalid content!]", nameof(_sSRecordLine)));
            }

            // store record type
            this.m_eRecordType = this.GetRecordTypeFromRecord(_sSRecordLine);

            // store byte count
            this.m_iByteCount = this.GetByteCountFromRecord(_sSRecordLine);

            // store address
            this.m_dwAddress = this.GetAddressFromRecord(_sSRecordLine, this.m_eRecordType);

            // store raw data
            this.m_abRawData = this.GetRawDataFromRecord(_sSRecordLine, this.m_iByteCount);

            // store data
            this.m_abData = this.GetDataFromRawData(this.m_abRawData, this.m_eRecordType);

            // store checksum
            this.m_bChecksum = this.GetChecksumFromRecord(_sSRecordLine, this.m_iByteCount);

            // check whether the record data are valid (valid checksum)
            byte bCalculatedChecksum = this.CalculateChecksum(this.m_abRawData);

            // A mismatch throws InvalidDataException, a different type from the format errors
            // above, and puts both checksum values in the message.
            if (this.m_bChecksum != bCalculatedChecksum)
            {
                throw new System.IO.InvalidDataException(String.Format("Invalid checksum in record data [{0}], is checksum: {1}, calculated checksum: {2}", _sSRecordLine, this.m_bChecksum, bCalculatedChecksum));
            }
        }

        #endregion Constructors

        #region Methods

        public bool IsBlockHeader()
        {
            return (EnumRecordType.Header == this.m_eRecordType);
        }

        public bool IsDataRow()
        {
            return ((EnumRecordType.Data16 == this.m_eRecordType) ||
                    (EnumRecordType.Data24 == this.m_eRecordType) ||
                    (EnumRecordType.Data32 == this.m_eRecordType));
        }

        public bool IsRecordCount()
        {
            return (EnumRecordType.RecordCount == this.m_eRecordType);
        }

        public bool IsEndOfBlock()
        {
            return ((EnumRecordType.Termination16 == this.m_eRecordType) ||
                    (EnumRecordType.Termination24 == this.m_eRecordType) ||
                    (EnumRecordType.Termination32 == this.m_eRecordType));
        }

        private bool IsRecordValid(string _sSRecordLine)
        {
            // Only the first character is checked; an "S" with too few characters after it passes
            // here and then fails with an index or range exception during extraction.
            return (cSTART_CODE == _sSRecordLine[0]);
        }

        private EnumRecordType GetRecordTypeFromRecord(string _sSRecordLine)
        {
            // extract record type char
            char cRecordType = _sSRecordLine[nINDEX_RECORD_TYPE];

            return this.GetRecordTypeFromChar(cRecordType);
        }

        /// <summary>
        /// Any type digit other than 0, 1, 2, 3, 5, 7, 8 or 9 throws ArgumentException, so a parsed
        /// line never keeps RecordType Invalid.
        /// </summary>
        private EnumRecordType GetRecordTypeFromChar(char _cRecordType)
        {
            EnumRecordType eRecordType = EnumRecordType.Invalid;

            // convert record type
            switch (_cRecordType)
            {
                case cRECORD_TYPE_S0:
                    {
                        eRecordType = EnumRecordType.Header;
                        break;
                    }
                case cRECORD_TYPE_S1:
                    {
                        eRecordType = EnumRecordType.Data16;
                        break;
                    }
                case cRECORD_TYPE_S2:
                    {
                        eRecordType = EnumRecordType.Data24;
                        break;
                    }
                case cRECORD_TYPE_S3:
                    {
                        eRecordType = EnumRecordType.Data32;
                        break;
                    }
                case cRECORD_TYPE_S5:
                    {
                        eRecordType = EnumRecordType.RecordCount;
                        break;
                    }
                // S7, S8 and S9 run in reverse width order: S7 is the 32-bit termination and S9
                // the 16-bit one, matching the address widths chosen below.
                case cRECORD_TYPE_S7:
                    {
                        eRecordType = EnumRecordType.Termination32;
                        break;
                    }
                case cRECORD_TYPE_S8:
                    {
                        eRecordType = EnumRecordType.Termination24;
                        break;
                    }
                case cRECORD_TYPE_S9:
                    {
                        eRecordType = EnumRecordType.Termination16;
                        break;
                    }
                default:
                    {
                        throw new ArgumentException(String.Format("Argument is not valid. ['{0}' must not be '{1}']", nameof(_cRecordType), _cRecordType));
                    }
            }

            return eRecordType;
        }

        /// <summary>
        /// Reads the two hex characters after the type digit; for example "13" gives 19.
        /// </summary>
        private int GetByteCountFromRecord(string _sSRecordLine)
        {
            return Convert.ToInt32(this.GetByteCountAsHexStringFromRecord(_sSRecordLine), nCONVERT_FROM_BASE_HEX);
        }

        private string GetByteCountAsHexStringFromRecord(string _sSRecordLine)
        {
            return _sSRecordLine.Substring(nINDEX_BYTE_COUNT, nNUMBER_OF_CHARS_PER_BYTE);
        }

        private UInt32 GetAddressFromRecord(string _sRecord, EnumRecordType _eRecordType)
        {
            // Takes the address width from m_eRecordType, so it must run after the record type is
            // stored; "1234" in a Data16 line becomes 0x1234.
            return Convert.ToUInt32(this.GetAddressAsHexStringFromRecord(_sRecord, this.m_eRecordType), nCONVERT_FROM_BASE_HEX);
        }

        /// <summary>
        /// S0 headers and S5 record counts use the 16-bit width, and Invalid falls through to 0.
        /// </summary>
        private int GetAddressLengthFromRecordType(EnumRecordType _eRecordType)
        {
            int iAddressLength = 0;

            switch (_eRecordType)
            {
                case EnumRecordType.Header:
                case EnumRecordType.Data16:
                case EnumRecordType.Termination16:
                    {
                        iAddressLength = nLENGTH_ADDRESS_16_BIT;
                        break;
                    }
                case EnumRecordType.Data24:
                case EnumRecordType.Termination24:
                    {
                        iAddressLength = nLENGTH_ADDRESS_24_BIT;
                        break;
                    }
                case EnumRecordType.Data32:
                case EnumRecordType.Termination32:
                    {
                        iAddressLength = nLENGTH_ADDRESS_32_BIT;
                        break;
                    }
                case EnumRecordType.RecordCount:
                    {
                        iAddressLength = nLENGTH_ADDRESS_16_BIT;
                        break;
                    }
            }

            return iAddressLength;
        }

        private string GetAddressAsHexStringFromRecord(string _sSRecordLine, EnumRecordType _eRecordType)
        {
            int iAddressLength = this.GetAddressLengthFromRecordType(_eRecordType);

            return _sSRecordLine.Substring(nINDEX_ADDRESS, iAddressLength);
        }

        private int GetDataIndexFromRecordType(EnumRecordType _eRecordType)
        {
            int iIndex = nINDEX_ADDRESS;

            int iAddressLength = this.GetAddressLengthFromRecordType(_eRecordType);

            return (iIndex + iAddressLength);
        }

        /// <summary>
        /// Reading starts at the byte count field, not after it. The byte count byte therefore
        /// becomes raw byte 0 and the last byte read is the one just before the checksum. With byte
        /// count 4 in "S104123401B4" it reads "04123401".
        /// </summary>
        private byte[] GetRawDataFromRecord(string _sSRecordLine, int _iByteCount)
        {
            int iDataLength = (_iByteCount) * nNUMBER_OF_CHARS_PER_BYTE;

            string sData = _sSRecordLine.Substring(nINDEX_BYTE_COUNT, iDataLength);
            byte[] abRawData = new byte[_iByteCount];

            for (int iIndex = 0; iIndex < _iByteCount; iIndex++)
            {
                abRawData[iIndex] = this.GetByteFromDataString(sData, iIndex);
            }

            return abRawData;
        }

        private byte GetByteFromDataString(string _sData, int _iByteIndex)
        {
            // Byte i sits at characters 2i and 2i+1 of the substring.
            return Convert.ToByte(_sData.Substring(_iByteIndex * nNUMBER_OF_CHARS_PER_BYTE, nNUMBER_OF_CHARS_PER_BYTE), nCONVERT_FROM_BASE_HEX);
        }

        private byte[] GetDataFromRawData(byte[] _abRawData, EnumRecordType _eRecordType)
        {
            // Converts the address width from hex characters to bytes and adds the byte count
            // byte: (2 + 4) / 2 = 3 for 16-bit, 4 for 24-bit and 5 for 32-bit addresses.
            int iAddressLength = this.GetAddressLengthFromRecordType(_eRecordType);
            int iByteOffset = (nLENGTH_BYTE_COUNT + iAddressLength) / nNUMBER_OF_CHARS_PER_BYTE;   // byte count (2), address length (4, 6 od 8) | checksum (1)

            return this.GetDataFromRawData(_abRawData, iByteOffset);
        }

        private byte[] GetDataFromRawData(byte[] _abRawData, int _iByteOffset)
        {
            // With 19 raw bytes and offset 3 the payload is 16 bytes; a byte count smaller than
            // the offset makes the length negative and the allocation throw.
            byte[] abData = new byte[_abRawData.Length - _iByteOffset];

            // copy data array contents
            System.Array.Copy(_abRawData, _iByteOffset, abData, 0, abData.Length);

            return abData;
        }

        private byte GetChecksumFromRecord(string _sSRecordLine, int _iByteCount)
        {
            return Convert.ToByte(this.GetChecksumAsHexStringFromRecord(_sSRecordLine, _iByteCount), nCONVERT_FROM_BASE_HEX);
        }

        private string GetChecksumAsHexStringFromRecord(string _sSRecordLine, int _iByteCount)
        {
            // The checksum follows the raw bytes at character 2 + byteCount * 2, e.g. 2 + 4 * 2 =
            // 10 in "S104123401B4", which gives "B4".
            return _sSRecordLine.Substring(nLENGTH_BYTE_COUNT + (_iByteCount * nNUMBER_OF_CHARS_PER_BYTE), nNUMBER_OF_CHARS_PER_BYTE);
        }

        /// <summary>
        /// Sums the byte count, address and data bytes in a uint, which at most 255 bytes cannot
        /// overflow. It then keeps the one's complement of the low byte: 04 + 12 + 34 + 01 = 0x4B,
        /// inverted 0xB4.
        /// </summary>
        private byte CalculateChecksum(byte[] _baRawData)
        {
            uint dwChecksum = 0;

            // calculate checksum
            for (int iIndex = 0; iIndex < _baRawData.Length; iIndex++)
            {
                dwChecksum += _baRawData[iIndex];
            }

            // invert low byte
            dwChecksum = (~dwChecksum & 0xff);

            return (byte)dwChecksum;
        }

        #endregion Methods
    }
}
