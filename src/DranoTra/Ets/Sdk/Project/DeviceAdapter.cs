/*
 * Wraps one SDK device behind IDevice, and is the most widely used adapter here: collections,
 * building parts and installations all hand out devices through it. Nearly every member forwards
 * one property of the SDK device, read-only where only a getter is written and writable where a
 * setter is. The adapter keeps no state besides the wrapped object. Related objects such as
 * address infos, Hardware2Program, Product and the parent installation are built as new adapters
 * on each read, and other adapters unwrap this one through RawObject when they pass devices back
 * to the SDK.
 */
namespace DranoTra.Ets.Sdk.Project
{
    using System;
    using global::Knx.Ets.Sdk.Project;
    using global::System.ComponentModel;
    using global::DranoTra.Ets.Sdk.Product;

    public class DeviceAdapter : ProjectRelatedObjectWithPuidAdapter, IDevice
    {
        /// <summary>
        /// Set once in the constructor and never reassigned, so an adapter always refers to the
        /// same SDK device.
        /// </summary>
        private global::Knx.Ets.Sdk.Project.Device m_device;

        public DeviceAdapter(global::Knx.Ets.Sdk.Project.Device _device) : base(_device)
        {
            this.m_device = _device;
        }

        /// <summary>
        /// Read by BuildingPartAdapter.Link and Unlink and by DeviceCollectionAdapter.Delete after
        /// they cast an IDevice back to this class.
        /// </summary>
        public global::Knx.Ets.Sdk.Project.Device RawObject
        {
            get
            {
                return this.m_device;
            }
        }

        /// <summary>
        /// Nullable: the adapter passes null through unchanged in both directions.
        /// </summary>
        public ushort? Address
        {
            get
            {
                return this.m_device.Address;
            }
            set
            {
                this.m_device.Address = value;
            }
        }

        public IAdditionalDeviceAddressInfoCollection AdditionalAddressInfos
        {
            get
            {
                // The current way to reach extra addresses, returned as entry objects with name,
                // comment and description rather than bare numbers.
                return new AdditionalDeviceAddressInfoCollectionAdapter(this.m_device.AdditionalAddressInfos);
            }
        }

        /// <summary>
        /// Kept for older callers. Using it raises a compiler warning because of the Obsolete
        /// attribute, and it returns bare ushort values instead of entries.
        /// </summary>
        [Obsolete("Please use AdditionalAddressInfos instead")]
        public IAdditionalDeviceAddressCollection AdditionalAddresses
        {
            get
            {
                return new AdditionalDeviceAddressCollectionAdapter(this.m_device.AdditionalAddresses);
            }
        }

        /// <summary>
        /// This flag and the other Loaded flags that have setters write straight to the SDK device.
        /// The adapter imposes no order between them.
        /// </summary>
        public bool ApplicationProgramLoaded
        {
            get
            {
                return this.m_device.ApplicationProgramLoaded;
            }
            set
            {
                this.m_device.ApplicationProgramLoaded = value;
            }
        }

        public bool Broken
        {
            get
            {
                return this.m_device.Broken;
            }
        }

        public string Comment
        {
            get
            {
                return this.m_device.Comment;
            }
            set
            {
                this.m_device.Comment = value;
            }
        }

        public bool CommunicationPartLoaded
        {
            get
            {
                return this.m_device.CommunicationPartLoaded;
            }
            set
            {
                this.m_device.CommunicationPartLoaded = value;
            }
        }

        public string Description
        {
            get
            {
                return this.m_device.Description;
            }
            set
            {
                this.m_device.Description = value;
            }
        }

        /// <summary>
        /// Read-only through this adapter, whereas DeviceManagementPassword below also has a
        /// setter. Both hash properties are read-only.
        /// </summary>
        public string DeviceAuthenticationCode
        {
            get
            {
                return this.m_device.DeviceAuthenticationCode;
            }
        }

        public byte[] DeviceAuthenticationCodeHash
        {
            get
            {
                return this.m_device.DeviceAuthenticationCodeHash;
            }
        }

        public string DeviceManagementPassword
        {
            get
            {
                return this.m_device.DeviceManagementPassword;
            }
            set
            {
                // The string is handed to the SDK unchanged; this adapter computes no hash itself.
                this.m_device.DeviceManagementPassword = value;
            }
        }

        public byte[] DeviceManagementPasswordHash
        {
            get
            {
                return this.m_device.DeviceManagementPasswordHash;
            }
        }

        public bool DeviceSecurityMode
        {
            get
            {
                return this.m_device.DeviceSecurityMode;
            }
            set
            {
                this.m_device.DeviceSecurityMode = value;
            }
        }

        /// <summary>
        /// A uint, so 0 to 4294967295, and the setter writes any value in that range to the SDK.
        /// </summary>
        public uint DownloadCounter
        {
            get
            {
                return this.m_device.DownloadCounter;
            }
            set
            {
                this.m_device.DownloadCounter = value;
            }
        }

        public IHardware2Program Hardware2Program
        {
            get
            {
                // Wrapped in a new Hardware2ProgramAdapter, whose ApplicationProgram returns null
                // when the SDK program is missing.
                return new Hardware2ProgramAdapter(this.m_device.Hardware2Program);
            }
        }

        public bool HasActiveCommunicationObjects
        {
            get
            {
                return this.m_device.HasActiveCommunicationObjects;
            }
        }

        /// <summary>
        /// Forwarded on each read. The adapter caches nothing, so every access reaches the SDK
        /// property.
        /// </summary>
        public bool HasAnyActivityChangedSinceLastCall
        {
            get
            {
                return this.m_device.HasAnyActivityChangedSinceLastCall;
            }
        }

        public bool HasContextMenuItems
        {
            get
            {
                return this.m_device.HasContextMenuItems;
            }
        }

        public bool HasEtsLegacyPlugins
        {
            get
            {
                return this.m_device.HasEtsLegacyPlugins;
            }
        }

        public bool HasIndividualAddress
        {
            get
            {
                return this.m_device.HasIndividualAddress;
            }
        }

        public bool HasParameterDialog
        {
            get
            {
                return this.m_device.HasParameterDialog;
            }
        }

        public bool HasPropertyPages
        {
            get
            {
                return this.m_device.HasPropertyPages;
            }
        }

        public bool HasTransferParametersImplementation
        {
            get
            {
                return this.m_device.HasTransferParametersImplementation;
            }
        }

        /// <summary>
        /// Read-only here, unlike Address, which has a setter. Both are nullable ushort.
        /// </summary>
        public ushort? IndividualAddress
        {
            get
            {
                return this.m_device.IndividualAddress;
            }
        }

        public bool IndividualAddressLoaded
        {
            get
            {
                return this.m_device.IndividualAddressLoaded;
            }
            set
            {
                this.m_device.IndividualAddressLoaded = value;
            }
        }

        /// <summary>
        /// The text form comes from the SDK; the adapter does no formatting of IndividualAddress
        /// itself.
        /// </summary>
        public string IndividualAddressString
        {
            get
            {
                return this.m_device.IndividualAddressString;
            }
        }

        public string InstallationHints
        {
            get
            {
                return this.m_device.InstallationHints;
            }
            set
            {
                this.m_device.InstallationHints = value;
            }
        }

        public bool IsBrokenForEditing
        {
            get
            {
                return this.m_device.IsBrokenForEditing;
            }
        }

        public bool IsCoupler
        {
            get
            {
                return this.m_device.IsCoupler;
            }
        }

        public bool IsPlRepeater
        {
            get
            {
                return this.m_device.IsPlRepeater;
            }
        }

        public bool IsRFRetransmitter
        {
            get
            {
                return this.m_device.IsRFRetransmitter;
            }
        }

        public bool IsSecureEnabled
        {
            get
            {
                return this.m_device.IsSecureEnabled;
            }
        }

        public bool IsSecurityUsed
        {
            get
            {
                return this.m_device.IsSecurityUsed;
            }
        }

        public bool IsToolKeyLoaded
        {
            get
            {
                return this.m_device.IsToolKeyLoaded;
            }
        }

        /// <summary>
        /// DateTime values are returned as the SDK holds them; the adapter applies no conversion.
        /// </summary>
        public DateTime LastDownload
        {
            get
            {
                return this.m_device.LastDownload;
            }
        }

        public DateTime LastModified
        {
            get
            {
                return this.m_device.LastModified;
            }
        }

        public ushort LastUsedApduLength
        {
            get
            {
                return this.m_device.LastUsedApduLength;
            }
        }

        public ILine Line
        {
            get
            {
                // Reads the SDK Line twice, once for the null test and once to wrap it. The result
                // is null when the device has no line.
                if (this.m_device.Line == null)
                {
                    return null;
                }
                return new LineAdapter(this.m_device.Line);
            }
        }

        public bool LockedForEditing
        {
            get
            {
                return this.m_device.LockedForEditing;
            }
        }

        /// <summary>
        /// Obsolete like AdditionalAddresses, and LoadedDeviceAuthenticationCodeHash below is the
        /// replacement the attribute names.
        /// </summary>
        [Obsolete("Please use LoadedDeviceAuthenticationCodeHash")]
        public string LoadedDeviceAuthenticationCode
        {
            get
            {
                return this.m_device.LoadedDeviceAuthenticationCode;
            }
        }

        public byte[] LoadedDeviceAuthenticationCodeHash
        {
            get
            {
                return this.m_device.LoadedDeviceAuthenticationCodeHash;
            }
        }

        [Obsolete("Please use LoadedDeviceManagementPasswordHash")]
        public string LoadedDeviceManagementPassword
        {
            get
            {
                return this.m_device.LoadedDeviceManagementPassword;
            }
        }

        public byte[] LoadedDeviceManagementPasswordHash
        {
            get
            {
                return this.m_device.LoadedDeviceManagementPasswordHash;
            }
        }

        /// <summary>
        /// Capacity limits come straight from the SDK as uint; the adapter never compares them with
        /// current counts.
        /// </summary>
        public uint MaxAddresses
        {
            get
            {
                return this.m_device.MaxAddresses;
            }
        }

        public uint MaxAssociations
        {
            get
            {
                return this.m_device.MaxAssociations;
            }
        }

        public ushort MaxRoutingApduLength
        {
            get
            {
                return this.m_device.MaxRoutingApduLength;
            }
        }

        public bool MediumConfigLoaded
        {
            get
            {
                return this.m_device.MediumConfigLoaded;
            }
            set
            {
                this.m_device.MediumConfigLoaded = value;
            }
        }

        public string Name
        {
            get
            {
                return this.m_device.Name;
            }
            set
            {
                this.m_device.Name = value;
            }
        }

        public IParameterInstanceRefCollection ParameterInstanceRefs
        {
            get
            {
                // Builds a new ParameterInstanceRefCollectionAdapter on each read.
                return new ParameterInstanceRefCollectionAdapter(this.m_device.ParameterInstanceRefs);
            }
        }

        public bool ParametersLoaded
        {
            get
            {
                return this.m_device.ParametersLoaded;
            }
            set
            {
                this.m_device.ParametersLoaded = value;
            }
        }

        public IInstallation Parent
        {
            get
            {
                // Parent returns the installation and ParentCollection returns the owning device
                // collection. Both are rebuilt on every read.
                return new InstallationAdapter(this.m_device.Parent);
            }
        }

        public IDeviceCollection ParentCollection
        {
            get
            {
                return new DeviceCollectionAdapter(this.m_device.ParentCollection);
            }
        }

        public Guid PersistedUniqueIdentifier
        {
            get
            {
                return this.m_device.PersistedUniqueIdentifier;
            }
        }

        public DranoTra.Ets.Sdk.Product.IProduct Product
        {
            get
            {
                // A new ProductAdapter from the DranoTra Product namespace wraps the SDK product
                // on every read.
                return new DranoTra.Ets.Sdk.Product.ProductAdapter(this.m_device.Product);
            }
        }

        public ushort ReadMaxApduLength
        {
            get
            {
                return this.m_device.ReadMaxApduLength;
            }
        }

        /// <summary>
        /// A nullable byte, so either null or 0 to 255.
        /// </summary>
        public byte? RoleAddress
        {
            get
            {
                return this.m_device.RoleAddress;
            }
        }

        public string RoleRefId
        {
            get
            {
                return this.m_device.RoleRefId;
            }
        }

        public byte[] SerialNumber
        {
            get
            {
                return this.m_device.SerialNumber;
            }
            set
            {
                // The array reference is handed to the SDK as given; the adapter makes no copy.
                this.m_device.SerialNumber = value;
            }
        }

        public DateTime? SequenceNumberTimestamp
        {
            get
            {
                // Timestamp and sequence number are separate nullable values, and this adapter
                // lets each be null independently.
                return this.m_device.SequenceNumberTimestamp;
            }
        }

        public ulong? SequenceNumber
        {
            get
            {
                return this.m_device.SequenceNumber;
            }
        }

        public byte[] ToolKey
        {
            get
            {
                // Read-only; the byte array comes straight from the SDK device.
                return this.m_device.ToolKey;
            }
        }
    }
}
