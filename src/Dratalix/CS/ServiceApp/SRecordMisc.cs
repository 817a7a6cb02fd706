/*
 * Converts S-record data into two simpler forms. BinaryDataBlock flattens the lines of an
 * SRecordBlock into one contiguous byte array spanning the block's address range. BlockHeaderInfo
 * parses a fixed-layout header from raw bytes into a module name, version, revision and comment.
 * For BlockHeaderInfo only Data has a setter, so XmlSerializer round-trips only the raw bytes and
 * leaves the parsed fields at their defaults.
 */
using System;
using System.Text;
using System.Xml.Serialization;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// This class is built from an SRecordBlock. This class contains only Binary data and
    /// its Min & Max address pair.
    /// </summary>
    public class BinaryDataBlock
    {
        #region Fields
        private byte[] m_abBinaryData;
        private uint m_dwMinAddress;
        private uint m_dwMaxAddress;
        #endregion

        #region Properties
        /// <summary>
        /// This gets and sets property for BinaryData for internally used only.
        /// </summary>
        [XmlElement("BinaryData")]
        public byte[] BinaryData
        {
            get { return this.m_abBinaryData; }
            set { this.m_abBinaryData = value; }
        }

        /// <summary>
        /// This gets and sets property for MinAddress for internally used only.
        /// </summary>
        [XmlElement("MinAddress")]
        public UInt32 MinAddress
        {
            get { return this.m_dwMinAddress; }
            set { this.m_dwMinAddress = value; }
        }

        /// <summary>
        /// This gets and sets property for MaxAddress for internally used only.
        /// </summary>
        [XmlElement("MaxAddress")]
        public UInt32 MaxAddress
        {
            get { return this.m_dwMaxAddress; }
            set { this.m_dwMaxAddress = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// XmlSerializer needs this parameterless constructor. It gives an empty array and a 0..0
        /// address range.
        /// </summary>
        public BinaryDataBlock()
        {
            m_abBinaryData = new byte[0];
            m_dwMinAddress = 0;
            m_dwMaxAddress = 0;
        }

        public BinaryDataBlock(SRecordBlock _srecBlock)
        {
            if (_srecBlock == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_srecBlock"));
            }
            // The size covers MinAddress through MaxAddress inclusive. For example, Min 0x1000 and
            // Max 0x10FF give 0x100, or 256, bytes. A new byte array is zero-filled, so address
            // gaps not covered by any line read as 0.
            m_abBinaryData = new byte[_srecBlock.MaxAddress - _srecBlock.MinAddress + 1];
            foreach (SRecordLine recLine in _srecBlock.SRecordLines)
            {
                // Each line is copied to its offset from MinAddress. Where lines overlap, the
                // later line's bytes remain. A line that reaches outside the array makes CopyTo
                // throw.
                recLine.Data.CopyTo(m_abBinaryData, recLine.Address - _srecBlock.MinAddress);
            }
            m_dwMinAddress = _srecBlock.MinAddress;
            m_dwMaxAddress = _srecBlock.MaxAddress;
        }
        #endregion
    }

    /// <summary>
    /// The class parses the source module info data and provides the module's name, version, etc.
    /// </summary>
    public class BlockHeaderInfo
    {
        #region Constants
        private const int nNUMBER_OF_CHARS_PER_BYTE = 2;
        private const int nLENGTH_MODULE_NAME = 20;
        private const int nLENGTH_VERSION = 2;
        private const int nLENGTH_REVISION = 2;
        private const int nMAX_LENGTH_COMMENT = 36;

        /// <summary>
        /// Lengths are given in characters and halved to get bytes: 20 becomes 10 name bytes, 2
        /// becomes 1 version byte, 2 becomes 1 revision byte, and 36 becomes at most 18 comment
        /// bytes.
        /// </summary>
        private const int nBYTE_COUNT_MODULE_NAME = nLENGTH_MODULE_NAME / nNUMBER_OF_CHARS_PER_BYTE;
        private const int nBYTE_COUNT_VERSION = nLENGTH_VERSION / nNUMBER_OF_CHARS_PER_BYTE;
        private const int nBYTE_COUNT_REVISION = nLENGTH_REVISION / nNUMBER_OF_CHARS_PER_BYTE;
        private const int nMAX_BYTE_COUNT_COMMENT = nMAX_LENGTH_COMMENT / nNUMBER_OF_CHARS_PER_BYTE;

        /// <summary>
        /// Marks the version and revision as not present in the data.
        /// </summary>
        private const byte bINVALID_VERSION = 0xFF;
        #endregion

        #region Fields
        private byte[] m_abData;

        private readonly string m_sModuleName;
        private readonly byte m_bVersion;
        private readonly byte m_bRevision;
        private readonly string m_sComment;
        #endregion

        #region Properties
        [XmlElement("Data")]
        public byte[] Data
        {
            get { return m_abData; }
            set { m_abData = value; }
        }

        public string ModuleName { get { return m_sModuleName; } }
        public byte Version { get { return m_bVersion; } }
        public byte Revision { get { return m_bRevision; } }
        public string Comment { get { return m_sComment; } }
        #endregion

        #region Constructors
        /// <summary>
        /// Sets the defaults that the byte-array constructor keeps for any field its data is too
        /// short to contain.
        /// </summary>
        public BlockHeaderInfo()
        {
            m_abData = null;

            m_sModuleName = string.Empty;
            m_bVersion = bINVALID_VERSION;
            m_bRevision = bINVALID_VERSION;
            m_sComment = string.Empty;
        }

        public BlockHeaderInfo(byte[] _abData)
            : this()
        {
            if (_abData == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_abData"));
            }
            if (_abData.Length == 0)
            {
                throw new ArgumentException(string.Format("Argument is not valid. ['{0}' must not be empty]", "_abData"));
            }

            // The raw array is kept by reference. Setting Data later doesn't re-parse the name,
            // version, revision or comment.
            m_abData = _abData;

            // Get the module name (10 Bytes).
            int nModuleNameLength = _abData.Length < nBYTE_COUNT_MODULE_NAME ? _abData.Length : nBYTE_COUNT_MODULE_NAME;
            int nModuleNameStart = 0;
            byte[] abModuleName = new byte[nModuleNameLength];
            // Data shorter than 10 bytes yields a shorter name. ASCII decoding doesn't trim, so
            // padding bytes stay in the string, and bytes above 0x7F become '?'.
            Array.ConstrainedCopy(_abData, nModuleNameStart, abModuleName, 0, abModuleName.Length);
            m_sModuleName = Encoding.ASCII.GetString(abModuleName);

            // Get the version (1 Byte).
            int nVersionStart = nBYTE_COUNT_MODULE_NAME;
            // Each later field is read only if the data reaches that field's start offset, so a
            // short header keeps the defaults. Example: 11 bytes give the name from bytes 0-9 and
            // the version from byte 10, while the revision stays 0xFF and the comment stays empty.
            if (_abData.Length > nVersionStart)
            {
                byte[] abVersion = new byte[nBYTE_COUNT_VERSION];
                Array.ConstrainedCopy(_abData, nVersionStart, abVersion, 0, abVersion.Length);
                m_bVersion = abVersion[0];

                // Get the revision (1 Byte).
                int nRevisionStart = nVersionStart + nBYTE_COUNT_VERSION;
                if (_abData.Length > nRevisionStart)
                {
                    byte[] abRevision = new byte[nBYTE_COUNT_REVISION];
                    Array.ConstrainedCopy(_abData, nRevisionStart, abRevision, 0, abRevision.Length);
                    m_bRevision = abRevision[0];

                    // Get the comment (up to 18 Bytes).
                    int nCommentStart = nRevisionStart + nBYTE_COUNT_REVISION;
                    if (_abData.Length > nCommentStart)
                    {
                        // The comment is whatever follows byte 12, capped at 18 bytes. With 40
                        // bytes of data it is bytes 12-29, and the last 10 bytes are not parsed
                        // though they stay in Data.
                        int nCommentLength = _abData.Length - nCommentStart;
                        if (nCommentLength > nMAX_BYTE_COUNT_COMMENT)
                        {
                            nCommentLength = nMAX_BYTE_COUNT_COMMENT;
                        }
                        byte[] abComment = new byte[nCommentLength];
                        Array.ConstrainedCopy(_abData, nCommentStart, abComment, 0, abComment.Length);
                        m_sComment = Encoding.ASCII.GetString(abComment);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Decodes the whole raw header as ASCII, version and revision bytes included, rather than
        /// joining the parsed fields. Returns null when no data is set, as after the parameterless
        /// constructor.
        /// </summary>
        public override string ToString()
        {
            if (m_abData == null)
            {
                return null;
            }
            return System.Text.Encoding.ASCII.GetString(m_abData);
        }
    }
}
