// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
using System;
using Knx.Ets.Sdk.Network;
using Knx.Ets.Sdk.Product;
using ProductOfDevice = Knx.Ets.Sdk.Product.Product;

namespace Knx.Ets.Sdk.Project
{
    /// <summary>
    /// A device of the project with its product data, loaded flags and, for bus access, the stand-in bus device
    /// that answers for it.
    /// </summary>
    public class Device : ProjectRelatedObjectWithPuid
    {
        /// <summary>
        /// KNX property id of the hardware type in the device object.
        /// </summary>
        private const byte bPID_HARDWARE_TYPE = 78;

        internal Device(DeviceCollection _parentCollection, Line _line, ushort? _wAddress, string _sName, ushort _wManufacturerId, byte[] _baHardwareType, ApplicationProgram _applicationProgram)
            : base(_parentCollection.Parent.ParentProject)
        {
            ParentCollection = _parentCollection;
            Line = _line;
            Address = _wAddress;
            Name = _sName;
            Description = string.Empty;
            Product = new ProductOfDevice(Root, new Hardware(Root, new Manufacturer(Root, _wManufacturerId)));
            Hardware2Program = new Hardware2Program(Root, _applicationProgram);
            ParameterInstanceRefs = new ParameterInstanceRefCollection(this);
            if (_baHardwareType != null)
            {
                // The product's hardware type is an enumerated property parameter; the device's instance selects
                // the entry whose BinaryValue is the 6-byte hardware type.
                TypeRestrictionEnumeration u_entry = new TypeRestrictionEnumeration(1, _baHardwareType);
                TypeRestriction u_typeRestriction = new TypeRestriction(Root, BaseTypes.BinaryValue, new[] { u_entry });
                ParameterRef u_parameterRef = new ParameterRef(Root, new PropertyParameter(Root, 0, bPID_HARDWARE_TYPE, u_typeRestriction));
                ParameterInstanceRefs.Add(u_parameterRef, "HardwareType", u_entry.Value);
            }
            AdditionalAddresses = new AdditionalDeviceAddressCollection(this);
            AdditionalAddressInfos = new AdditionalDeviceAddressInfoCollection(this);
            ApplicationProgramLoaded = true;
            CommunicationPartLoaded = true;
            IndividualAddressLoaded = true;
            MediumConfigLoaded = true;
            ParametersLoaded = true;
        }

        /// <summary>
        /// Setup: the stand-in bus device that answers device management for this device; null = nothing on the bus.
        /// </summary>
        public SimulatedBusDevice BusDevice { get; set; }

        /// <summary>
        /// Device part of the individual address; null = none.
        /// </summary>
        public ushort? Address { get; set; }

        /// <summary>
        /// area.line.device packed 4/4/8 bits; null without a line or address (null with a line = parked).
        /// </summary>
        public ushort? IndividualAddress
        {
            get
            {
                if ((Line == null) || !Address.HasValue)
                {
                    return null;
                }
                return (ushort)(((Line.Area.Address & 0x0F) << 12) | ((Line.Address & 0x0F) << 8) | (Address.Value & 0xFF));
            }
        }

        /// <summary>
        /// "a.l.d"; "a.l.-" when parked, "-" without a line.
        /// </summary>
        public string IndividualAddressString
        {
            get
            {
                if (Line == null)
                {
                    return "-";
                }
                return Line.AddressString + "." + (Address.HasValue ? Address.Value.ToString() : "-");
            }
        }

        public bool HasIndividualAddress { get { return IndividualAddress.HasValue; } }
        public Line Line { get; }
        public Installation Parent { get { return ParentCollection.Parent; } }
        public DeviceCollection ParentCollection { get; }
        public ProductOfDevice Product { get; }
        public Hardware2Program Hardware2Program { get; }
        public ParameterInstanceRefCollection ParameterInstanceRefs { get; }
        public AdditionalDeviceAddressCollection AdditionalAddresses { get; }
        public AdditionalDeviceAddressInfoCollection AdditionalAddressInfos { get; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Comment { get; set; }
        public string InstallationHints { get; set; }
        public bool ApplicationProgramLoaded { get; set; }
        public bool CommunicationPartLoaded { get; set; }
        public bool IndividualAddressLoaded { get; set; }
        public bool MediumConfigLoaded { get; set; }
        public bool ParametersLoaded { get; set; }
        public string DeviceManagementPassword { get; set; }
        public bool DeviceSecurityMode { get; set; }
        public uint DownloadCounter { get; set; }
        public byte[] SerialNumber { get; set; }

        public bool IsCoupler { get; }
        public ushort MaxRoutingApduLength { get; }
        public bool IsToolKeyLoaded { get; }
        public bool LockedForEditing { get; }
        public bool Broken { get; }
        public string DeviceAuthenticationCode { get; }
        public byte[] DeviceAuthenticationCodeHash { get; }
        public byte[] DeviceManagementPasswordHash { get; }
        public bool HasActiveCommunicationObjects { get; }
        public bool HasAnyActivityChangedSinceLastCall { get; }
        public bool HasContextMenuItems { get; }
        public bool HasEtsLegacyPlugins { get; }
        public bool HasParameterDialog { get; }
        public bool HasPropertyPages { get; }
        public bool HasTransferParametersImplementation { get; }
        public bool IsBrokenForEditing { get; }
        public bool IsPlRepeater { get; }
        public bool IsRFRetransmitter { get; }
        public bool IsSecureEnabled { get; }
        public bool IsSecurityUsed { get; }
        public DateTime LastDownload { get; }
        public DateTime LastModified { get; }
        public ushort LastUsedApduLength { get; }
        public string LoadedDeviceAuthenticationCode { get; }
        public byte[] LoadedDeviceAuthenticationCodeHash { get; }
        public string LoadedDeviceManagementPassword { get; }
        public byte[] LoadedDeviceManagementPasswordHash { get; }
        public uint MaxAddresses { get; }
        public uint MaxAssociations { get; }
        public Guid PersistedUniqueIdentifier { get; }
        public ushort ReadMaxApduLength { get; }
        public byte? RoleAddress { get; }
        public string RoleRefId { get; }
        public DateTime? SequenceNumberTimestamp { get; }
        public ulong? SequenceNumber { get; }
        public byte[] ToolKey { get; }
    }
}
