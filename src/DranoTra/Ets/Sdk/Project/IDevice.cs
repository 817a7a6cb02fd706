/*
 * Declares the project view of one device: its addresses, texts, load-state flags, security data,
 * capability flags and links to line, installation, product, program link and parameters. Most
 * members are read-only. The texts, five load flags, security mode, download counter, serial
 * number, management password and Address can be set.
 */
namespace DranoTra.Ets.Sdk.Project
{
    using System;

    /// <summary>
    /// Device of a project. IndividualAddress null with a Line set means the device is parked.
    /// </summary>
    public interface IDevice : IProjectRelatedObjectWithPuid
    {
        /// <summary>
        /// A settable nullable address, next to the read-only IndividualAddress and its text form
        /// IndividualAddressString.
        /// </summary>
        ushort? Address { get; set; }

        /// <summary>
        /// Replaces the obsolete AdditionalAddresses: each entry here carries its address with a
        /// name, description and comment, while the old collection holds bare ushort values.
        /// </summary>
        IAdditionalDeviceAddressInfoCollection AdditionalAddressInfos { get; }

        [Obsolete("Please use AdditionalAddressInfos instead")]
        IAdditionalDeviceAddressCollection AdditionalAddresses { get; }

        /// <summary>
        /// This flag and the CommunicationPart, IndividualAddress, MediumConfig and Parameters load
        /// flags are all settable, unlike IsToolKeyLoaded.
        /// </summary>
        bool ApplicationProgramLoaded { get; set; }

        bool Broken { get; }

        string Comment { get; set; }

        bool CommunicationPartLoaded { get; set; }

        string Description { get; set; }

        /// <summary>
        /// The authentication code is read-only as text and as a hash, while the management
        /// password below can be set as text and its hash is read-only.
        /// </summary>
        string DeviceAuthenticationCode { get; }

        byte[] DeviceAuthenticationCodeHash { get; }

        string DeviceManagementPassword { get; set; }

        byte[] DeviceManagementPasswordHash { get; }

        bool DeviceSecurityMode { get; set; }

        uint DownloadCounter { get; set; }

        IHardware2Program Hardware2Program { get; }

        bool HasActiveCommunicationObjects { get; }

        bool HasAnyActivityChangedSinceLastCall { get; }

        bool HasContextMenuItems { get; }

        bool HasEtsLegacyPlugins { get; }

        bool HasIndividualAddress { get; }

        bool HasParameterDialog { get; }

        bool HasPropertyPages { get; }

        bool HasTransferParametersImplementation { get; }

        /// <summary>
        /// Null when the device has no individual address.
        /// </summary>
        ushort? IndividualAddress { get; }

        bool IndividualAddressLoaded { get; set; }

        string IndividualAddressString { get; }

        string InstallationHints { get; set; }

        bool IsBrokenForEditing { get; }

        bool IsCoupler { get; }

        bool IsPlRepeater { get; }

        bool IsRFRetransmitter { get; }

        bool IsSecureEnabled { get; }

        bool IsSecurityUsed { get; }

        bool IsToolKeyLoaded { get; }

        DateTime LastDownload { get; }

        DateTime LastModified { get; }

        ushort LastUsedApduLength { get; }

        /// <summary>
        /// Null when the device is on no line.
        /// </summary>
        ILine Line { get; }

        bool LockedForEditing { get; }

        /// <summary>
        /// These are the obsolete text forms of the loaded values; the Loaded*Hash byte arrays next
        /// to them are the members to use.
        /// </summary>
        [Obsolete("Please use LoadedDeviceAuthenticationCodeHash")]
        string LoadedDeviceAuthenticationCode { get; }

        byte[] LoadedDeviceAuthenticationCodeHash { get; }

        [Obsolete("Please use LoadedDeviceManagementPasswordHash")]
        string LoadedDeviceManagementPassword { get; }

        byte[] LoadedDeviceManagementPasswordHash { get; }

        uint MaxAddresses { get; }

        uint MaxAssociations { get; }

        ushort MaxRoutingApduLength { get; }

        bool MediumConfigLoaded { get; set; }

        string Name { get; set; }

        IParameterInstanceRefCollection ParameterInstanceRefs { get; }

        bool ParametersLoaded { get; set; }

        IInstallation Parent { get; }

        IDeviceCollection ParentCollection { get; }

        Guid PersistedUniqueIdentifier { get; }

        DranoTra.Ets.Sdk.Product.IProduct Product { get; }

        ushort ReadMaxApduLength { get; }

        /// <summary>
        /// RoleAddress, SequenceNumber and SequenceNumberTimestamp are nullable, so callers check
        /// HasValue before reading them.
        /// </summary>
        byte? RoleAddress { get; }

        string RoleRefId { get; }

        byte[] SerialNumber { get; set; }

        DateTime? SequenceNumberTimestamp { get; }

        ulong? SequenceNumber { get; }

        byte[] ToolKey { get; }
    }
}
