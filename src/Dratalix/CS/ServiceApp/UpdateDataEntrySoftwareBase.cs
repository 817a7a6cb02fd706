using System;
using System.Xml.Serialization;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// Base class of the software update data entries.
    /// </summary>
    [XmlInclude(typeof(UpdateDataEntrySoftwareApp))]
    [XmlInclude(typeof(UpdateDataEntrySoftwareUpdater))]
    public abstract class UpdateDataEntrySoftwareBase : UpdateDataEntryBase, IUpdateDataEntrySoftware, IUpdateDataEntry
    {
        /// <summary>
        /// The two primes seed and mix the field hashes in GetHashCode. Changing them alters every
        /// hash code, which only matters if hashes are persisted or compared across builds.
        /// </summary>
        private const int nHASHING_BASE = 1430287;
        private const int nHASHING_MULTIPLIER = 7302013;

        /// <summary>
        /// The four fields are written only by the constructor and the Init* setters that XML
        /// deserialization uses. The XmlIgnore getters give read-only access to the same values.
        /// </summary>
        private byte m_bInterfaceObjectIndex;
        private ushort m_wInterfaceObjectType;
        private int m_nProcessingOrder;
        private SoftwareVersions m_softwareVersions;

        /// <summary>
        /// Gets or sets the InterfaceObjectIndex for XML serialization.
        /// </summary>
        [XmlElement("InterfaceObjectIndex")]
        public byte InitInterfaceObjectIndex
        {
            get { return m_bInterfaceObjectIndex; }
            set { m_bInterfaceObjectIndex = value; }
        }

        /// <summary>
        /// Gets the InterfaceObjectIndex.
        /// </summary>
        [XmlIgnore]
        public byte InterfaceObjectIndex { get { return m_bInterfaceObjectIndex; } }
        /// <summary>
        /// Gets or sets the InterfaceObjectType for XML serialization.
        /// </summary>
        [XmlElement("InterfaceObjectType")]
        public ushort InitInterfaceObjectType
        {
            get { return m_wInterfaceObjectType; }
            set { m_wInterfaceObjectType = value; }
        }

        /// <summary>
        /// Gets the InterfaceObjectType.
        /// </summary>
        [XmlIgnore]
        public ushort InterfaceObjectType { get { return m_wInterfaceObjectType; } }
        /// <summary>
        /// Gets or sets the ProcessingOrder for XML serialization.
        /// </summary>
        [XmlElement("ProcessingOrder")]
        public int InitProcessingOrder
        {
            get { return m_nProcessingOrder; }
            set { m_nProcessingOrder = value; }
        }

        /// <summary>
        /// Gets the ProcessingOrder.
        /// </summary>
        [XmlIgnore]
        public int ProcessingOrder { get { return m_nProcessingOrder; } }
        /// <summary>
        /// Gets the software versions.
        /// </summary>
        [XmlArray("SoftwareVersions"), XmlArrayItem("SoftwareVersion")]
        public SoftwareVersions SoftwareVersions
        {
            get { return m_softwareVersions; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateDataEntrySoftwareBase" /> class.
        /// </summary>
        public UpdateDataEntrySoftwareBase() : this(string.Empty, wDEFAULT_VERSION, ConstsIntObj.bINTERFACE_OBJECT_INDEX_INVALID, ConstsIntObj.wINTERFACE_OBJECT_TYPE_INVALID, 0, new SoftwareVersions(), new byte[0]) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateDataEntrySoftwareBase" /> class.
        /// </summary>
        /// <param name="_sFileName">The file name.</param>
        /// <param name="_wVersion">The version.</param>
        /// <param name="_bInterfaceObjectIndex">The interface object index.</param>
        /// <param name="_wInterfaceObjectType">The interface object type.</param>
        /// <param name="_nProcessingOrder">The processing order.</param>
        /// <param name="_softwareVersions">The software versions.</param>
        /// <param name="_baFileData">The file data.</param>
        public UpdateDataEntrySoftwareBase(string _sFileName, ushort _wVersion, byte _bInterfaceObjectIndex, ushort _wInterfaceObjectType, int _nProcessingOrder, ISoftwareVersions _softwareVersions, byte[] _baFileData)
            : this(_sFileName, _wVersion, _bInterfaceObjectIndex, _wInterfaceObjectType, _nProcessingOrder, _softwareVersions, _baFileData, Guid.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UpdateDataEntrySoftwareBase" /> class.
        /// </summary>
        /// <param name="_sFileName">The file name.</param>
        /// <param name="_wVersion">The version.</param>
        /// <param name="_bInterfaceObjectIndex">The interface object index.</param>
        /// <param name="_wInterfaceObjectType">The interface object type.</param>
        /// <param name="_nProcessingOrder">The processing order.</param>
        /// <param name="_softwareVersions">The software versions.</param>
        /// <param name="_baFileData">The file data.</param>
        /// <param name="_guid">The GUID.</param>
        public UpdateDataEntrySoftwareBase(string _sFileName, ushort _wVersion, byte _bInterfaceObjectIndex, ushort _wInterfaceObjectType, int _nProcessingOrder, ISoftwareVersions _softwareVersions, byte[] _baFileData, Guid _guid)
            : base(_sFileName, _wVersion, _baFileData, _guid)
        {
            this.m_bInterfaceObjectIndex = _bInterfaceObjectIndex;
            this.m_wInterfaceObjectType = _wInterfaceObjectType;
            this.m_nProcessingOrder = _nProcessingOrder;
            // The 'as' cast stores null when the argument is an ISoftwareVersions that is not a
            // SoftwareVersions. Equals, GetHashCode and XML serialization then dereference null.
            this.m_softwareVersions = _softwareVersions as SoftwareVersions;
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="_obj">The object to compare with the current object.</param>
        /// <returns>
        /// True if the specified object is equal to the current object, otherwise false.
        /// </returns>
        /// <remarks>
        /// The <see cref="Equals(System.Object)" /> method is overridden to determine the object content equality.
        /// </remarks>
        public override bool Equals(object _obj)
        {
            // The exact type check stops an App entry and an Updater entry with identical fields
            // from comparing equal, which keeps Equals symmetric across subclasses.
            if ((_obj == null) || (!this.GetType().Equals(_obj.GetType())))
            {
                return false;
            }

            UpdateDataEntrySoftwareBase objCompare = (UpdateDataEntrySoftwareBase)_obj;

            // Every field that takes part here must also feed GetHashCode, or equal objects could
            // hash differently.
            return base.Equals(objCompare)
                && (this.InterfaceObjectIndex == objCompare.InterfaceObjectIndex)
                && (this.InterfaceObjectType == objCompare.InterfaceObjectType)
                && (this.ProcessingOrder == objCompare.ProcessingOrder)
                && (this.SoftwareVersions.Equals(objCompare.SoftwareVersions));
        }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        /// <returns>The hash code.</returns>
        /// <remarks>
        /// The <see cref="GetHashCode()" /> method is overridden according to the <see cref="Equals(object)" /> method.
        /// </remarks>
        public override int GetHashCode()
        {
            // Each step multiplies the running hash by the multiplier and XORs in the next field,
            // so field order changes the result. Overflow wraps silently in the default unchecked
            // context.
            return ((((base.GetHashCode()
                * nHASHING_MULTIPLIER) ^ this.InterfaceObjectIndex.GetHashCode())
                * nHASHING_MULTIPLIER ^ this.InterfaceObjectType.GetHashCode())
                * nHASHING_MULTIPLIER ^ this.ProcessingOrder.GetHashCode())
                * nHASHING_MULTIPLIER ^ this.SoftwareVersions.GetHashCode();
        }
    }
}
