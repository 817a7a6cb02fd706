/*
 * Groups parsed SRecordLine objects into a block with a lowest and a highest address. Callers set
 * both addresses themselves, since nothing here derives them from the lines. A block starts Opened
 * and moves to Terminated only through Terminate. State and DataSize are left out of XML, so a
 * deserialized block is rebuilt through the parameterless constructor and comes back Opened.
 */
namespace Dratalix.CS.ServiceApp
{
    #region Using

    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    #endregion Using

    public class SRecordBlock
    {
        #region Member

        private List<SRecordLine>   m_liSRecordLines;
        private UInt32              m_dwMinAddress;
        private UInt32              m_dwMaxAddress;
        private EnumSRecordBlockState m_eState;

        #endregion Member

        #region Properties

        [XmlArray("SRecordLines")]
        [XmlArrayItem("SRecordLine")]
        public List<SRecordLine> SRecordLines
        {
            get { return m_liSRecordLines; }
            set { m_liSRecordLines = value; }
        }

        [XmlElement("MinAddress")]
        public uint MinAddress
        {
            get { return m_dwMinAddress; }
            set { m_dwMinAddress = value; }
        }

        [XmlElement("MaxAddress")]
        public uint MaxAddress
        {
            get { return m_dwMaxAddress; }
            set { m_dwMaxAddress = value; }
        }

        [XmlIgnore]
        public ulong DataSize
        {
            get { return this.CalcDataSize(); }
        }
        
        [XmlIgnore]
        public EnumSRecordBlockState State
        {
            get { return m_eState; }
        }
        #endregion Properties

        #region Constructors
        
        public SRecordBlock()
        {
            this.m_liSRecordLines = new List<SRecordLine>();

            this.m_dwMinAddress = 0;
            this.m_dwMaxAddress = 0;

            this.m_eState = EnumSRecordBlockState.Opened;
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Treats the two addresses as an inclusive range: Min 0x1000 and Max 0x10FF give 0x100
        /// (256), and the default 0 and 0 gives 1. The subtraction runs in UInt32 before the result
        /// widens to ulong.
        /// </summary>
        private ulong CalcDataSize()
        {
            return (this.m_dwMaxAddress - this.m_dwMinAddress + 1);
        }

        public void Terminate()
        {
            this.m_eState = EnumSRecordBlockState.Terminated;
        }

        #endregion Methods
    }
}
