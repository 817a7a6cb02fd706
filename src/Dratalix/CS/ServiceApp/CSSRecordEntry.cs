using System;
using DranoTra.Ets.Sdk.Project;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// One update image for one device and usage, plus the flags it is processed with. All fields
    /// are readonly, so an entry changes only by being replaced.
    /// </summary>
    public class CSSRecordEntry
    {
        private readonly ISRecord m_srec;
        private readonly string m_sDeviceId;
        private readonly EnumUpdateFileUsage m_eUsage;
        private readonly byte m_bUpdateInterfaceObjectIndex;
        private readonly int m_nProcessingOrder;
        private readonly bool m_fEtsCommissioning;
        private readonly bool m_fIsDowndate;

        /// <summary>
        /// Gets the S-record.
        /// </summary>
        public ISRecord SRecord
        {
            get { return m_srec; }
        }

        /// <summary>
        /// Gets the device id.
        /// </summary>
        public string DeviceId
        {
            get { return m_sDeviceId; }
        }

        /// <summary>
        /// Gets the usage.
        /// </summary>
        public EnumUpdateFileUsage Usage
        {
            get { return m_eUsage; }
        }

        /// <summary>
        /// Gets the update interface object index.
        /// </summary>
        public byte UpdateInterfaceObjectIndex
        {
            get { return m_bUpdateInterfaceObjectIndex; }
        }

        /// <summary>
        /// Gets the processing order.
        /// Entries with the lowest numbers are processed first.
        /// </summary>
        public int ProcessingOrder
        {
            get { return m_nProcessingOrder; }
        }

        /// <summary>
        /// Gets a value indicating whether ETS commissioning is active.
        /// </summary>
        public bool EtsCommissioning
        {
            get { return m_fEtsCommissioning; }
        }

        /// <summary>
        /// Gets a value indicating whether is it a downdate.
        /// </summary>
        public bool IsDowndate
        {
            get { return m_fIsDowndate; }
        }

        /// <summary>
        /// Creates a new empty instance of the class <see cref="CSSRecordEntry"/>.
        /// </summary>
        public CSSRecordEntry()
            : this(null, String.Empty, EnumUpdateFileUsage.Unknown, ConstsIntObj.bINTERFACE_OBJECT_INDEX_INVALID, -1, false, false)
        {
        }

        /// <summary>
        /// Creates a new instance of the class <see cref="CSSRecordEntry"/>.
        /// </summary>
        /// <param name="_srec">
        /// The S-record
        /// </param>
        /// <param name="_sDeviceId">
        /// The device id
        /// </param>
        /// <param name="_eUsage">
        /// The usage
        /// </param>
        /// <param name="_bUpdateInterfaceObjectIndex">
        /// Index of the update interface object to which the record belongs
        /// </param>
        /// <param name="_nProcessingOrder">
        /// The processing order
        /// </param>
        /// <param name="_fEtsCommissioning">
        /// An indication, whether the device is commissioned by ETS
        /// </param>
        /// <param name="_fIsDowndate">
        /// An indication, whether it is a downdate
        /// </param>
        public CSSRecordEntry(ISRecord _srec, string _sDeviceId, EnumUpdateFileUsage _eUsage, byte _bUpdateInterfaceObjectIndex, int _nProcessingOrder,
                              bool _fEtsCommissioning, bool _fIsDowndate)
        {
            m_srec = _srec;
            m_sDeviceId = _sDeviceId;
            m_eUsage = _eUsage;
            m_bUpdateInterfaceObjectIndex = _bUpdateInterfaceObjectIndex;
            m_nProcessingOrder = _nProcessingOrder;
            m_fEtsCommissioning = _fEtsCommissioning;
            m_fIsDowndate = _fIsDowndate;
        }
    }
}
