/*
 * Wraps an ETS project device together with a per-device info object that holds its update state
 * and cached interface objects, and derives display names, ordering, equality and firmware update
 * states from them. Constructors pair the device with an info object, building one when none is
 * given. Instance methods check that info object and delegate to it for the device, firmware-app
 * and updater interface objects. Static helpers then compare versions and loaded flags on those
 * objects to decide whether an update is open or which update state applies.
 */
using DranoTra.Ets.Sdk.Project;

using System;
using System.Collections.Generic;

namespace Dratalix.CS.ServiceApp
{
    public class CSDevice : ICSDevice, IComparable<ICSDevice>
    {
        //  ------------------------------------------------
        //  Private constant member variables
        //  ------------------------------------------------

        private const string sSPACE = " ";

        //  ------------------------------------------------
        //  Private member variables
        //  ------------------------------------------------

        private IDevice m_device = null;
        /// <summary>
        /// Every constructor leaves this non-null: a given info object is kept, and otherwise a new
        /// CSDeviceInfo is created.
        /// </summary>
        private IDeviceInfo m_deviceInfo = null;

        //  ------------------------------------------------
        //  Public properties
        //  ------------------------------------------------

        public IDevice Device
        {
            get { return m_device; }
        }

        public IDeviceInfo Info
        {
            get { return m_deviceInfo; }
        }

        //  ------------------------------------------------
        //  Constructor / Destructor
        //  ------------------------------------------------

        public CSDevice()
            : this(null, new CSDeviceInfo())
        {
        }

        /// <summary>
        /// Passes a null info so the four-argument constructor builds one from the device, with its
        /// hardware type filled in.
        /// </summary>
        public CSDevice(IDevice _device)
            : this(_device, null)
        {
        }

        /// <summary>
        /// Keeps the same device reference but holds a new CSDeviceInfo built from the other
        /// instance's Info, not the other's info object itself.
        /// </summary>
        public CSDevice(ICSDevice _csDevice)
        {
            m_device = _csDevice.Device;
            m_deviceInfo = new CSDeviceInfo(_csDevice.Info);
        }

        public CSDevice(IDevice _device, IDeviceInfo _deviceInfo)
        {
            m_device = _device;
            // A null device still yields an empty CSDeviceInfo here, because CreateCSDeviceInfo
            // returns it before reading the hardware type.
            m_deviceInfo = (_deviceInfo != null) ? _deviceInfo : CreateCSDeviceInfo(_device);
        }

        //  ------------------------------------------------
        //  Public member functions
        //  ------------------------------------------------

        public static ICSDevice CreateCSDeviceFromDevice(IDevice _device)
        {
            // Unlike CreateCSDeviceInfo, this does not return early on a null device; the device
            // goes straight to CSDeviceManager.GetHardwareTypeArray.
            IDeviceInfo deviceInfo = new CSDeviceInfo()
            {
                HardwareType = CSDeviceManager.GetHardwareTypeArray(_device),
            };

            return new CSDevice(_device, deviceInfo);
        }

        /// <summary>
        /// Instance helper used only by the constructor; the HardwareType array is read only when a
        /// device is present.
        /// </summary>
        private IDeviceInfo CreateCSDeviceInfo(IDevice _device)
        {
            IDeviceInfo deviceInfo = new CSDeviceInfo();
            if (_device == null)
            {
                return deviceInfo;
            }

            deviceInfo.HardwareType = CSDeviceManager.GetHardwareTypeArray(_device);
            return deviceInfo;
        }

        /// <summary>
        /// Orders devices by individual address. A device without an address on this side counts as
        /// 0, so it sorts before every addressed device. A null other, or one without an address,
        /// makes this instance sort after it, unless this instance has no address either, in which
        /// case both compare equal.
        /// </summary>
        public int CompareTo(ICSDevice _other)
        {
            // The existing summary covers the ordering; note that the other's Device is
            // dereferenced directly, so only a null other is handled here.
            if (_other == null)
            {
                return 1;
            }

            if (!_other.Device.IndividualAddress.HasValue)
            {
                return Device.IndividualAddress.HasValue ? 1 : 0;
            }

            ushort otherDeviceIndividualAddress = _other.Device.IndividualAddress.Value;

            ushort thisDeviceIndividualAddress = 0;
            if (Device.IndividualAddress.HasValue)
            {
                thisDeviceIndividualAddress = Device.IndividualAddress.Value;
            }

            // Example: this address 0x1105 against another 0x1103 gives a positive result, so this
            // device sorts after the other.
            return thisDeviceIndividualAddress.CompareTo(otherDeviceIndividualAddress);
        }

        public string CreateName()
        {
            return CreateNameFromDevice(m_device);
        }

        public static string CreateNameFromDevice(IDevice _device)
        {
            if (_device == null)
            {
                // The static name builders need a device; the instance CreateName passes m_device
                // and so throws when it is null.
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_device"));
            }

            // Parts are appended only when non-empty. Example: address "1.1.5", description
            // "Dimmer", name "Hall" gives "1.1.5 Dimmer Hall"; with only an address the result is
            // "1.1.5 " with a trailing space.
            string strName = string.Empty;
            string strCheckIndividualAddress = _device.IndividualAddressString;
            if (!string.IsNullOrEmpty(strCheckIndividualAddress))
            {
                strName = strName + strCheckIndividualAddress + sSPACE;
            }

            string strProductName = GetDescriptionAndNameFromDevice(_device);
            if (!string.IsNullOrEmpty(strProductName))
            {
                strName += strProductName;
            }

            return strName;
        }

        public static bool DoesDeviceSupportExtendedMemoryServices(IDevice _device)
        {
            if (_device == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_device"));
            }

            bool bDoesDeviceSupportExtendedMemoryServices = false;
            // Result stays false when the device has no application program assigned.
            if ((_device != null) && (_device.Hardware2Program.ApplicationProgram != null))
            {
                bDoesDeviceSupportExtendedMemoryServices = _device.Hardware2Program.ApplicationProgram.ApplicationProgramOptions.SupportsExtendedMemoryServices;
            }

            return bDoesDeviceSupportExtendedMemoryServices;
        }

        public override bool Equals(object obj)
        {
            CSDevice deviceItem = obj as CSDevice;
            // Equality depends only on the wrapped device's Id, so two wrappers with different
            // info objects or states are equal when their Ids match, and two wrappers without
            // devices are equal too.
            return (deviceItem != null) && EqualityComparer<string>.Default.Equals((m_device != null) ? m_device.Id : null, (deviceItem.Device != null) ? deviceItem.Device.Id : null);
        }

        public override int GetHashCode()
        {
            // Uses the same Id as Equals so equal instances hash alike; a missing device hashes to
            // 0.
            return (m_device != null) ? EqualityComparer<string>.Default.GetHashCode(m_device.Id) : 0;
        }

        public string GetDescription()
        {
            if (m_device == null)
            {
                // Needs a device, so an instance from the parameterless constructor throws here
                // until one is set.
                throw new InvalidOperationException(string.Format("Incorrect function call. ['{0}' is 'null', but it must be initialized before]", "m_device"));
            }

            return GetDescriptionFromDevice(m_device);
        }

        public string GetDescriptionAndName()
        {
            if (m_device == null)
            {
                throw new InvalidOperationException(string.Format("Incorrect function call. ['{0}' is 'null', but it must be initialized before]", "m_device"));
            }

            return GetDescriptionAndNameFromDevice(m_device);
        }

        private static string GetDescriptionAndNameFromDevice(IDevice _device)
        {
            string strDescriptionAndName = string.Empty;
            // The description comes through CSHelper.ConvertWhitespaceToSpaces and is followed by
            // a space only when non-empty, so a device with just a name yields that name alone.
            string strCheckDescription = GetDescriptionFromDevice(_device);
            if (!string.IsNullOrEmpty(strCheckDescription))
            {
                strDescriptionAndName = strDescriptionAndName + strCheckDescription + sSPACE;
            }

            string strCheckName = _device.Name;
            if (!string.IsNullOrEmpty(strCheckName))
            {
                strDescriptionAndName += strCheckName;
            }

            return strDescriptionAndName;
        }

        private static string GetDescriptionFromDevice(IDevice _device)
        {
            return CSHelper.ConvertWhitespaceToSpaces(_device.Description);
        }

        public EnumDeviceState GetDeviceState()
        {
            if (m_deviceInfo == null)
            {
                throw new InvalidOperationException(string.Format("Incorrect function call. ['{0}' is 'null', but it must be initialized before]", "m_deviceInfo"));
            }

            // Returns the stored state without querying the device;
            // GetDeviceStateFromInterfaceObjectOfDevice is the path that derives a state from
            // interface objects.
            return m_deviceInfo.State;
        }

        public EnumDeviceState GetDeviceStateFromInterfaceObjectInfoOfDevice(Func<bool> _fncDoCancel)
        {
            // All three objects come from the info object, and none is checked for null before
            // being passed on, so a missing object makes the static overload throw
            // ArgumentNullException.
            IInterfaceObjectDevice interfaceObjectDevice = GetInterfaceObjectDevice(_fncDoCancel);
            IInterfaceObjectUpdate interfaceObjectUpdateApp = GetInterfaceObjectUpdateFirmwareApp(_fncDoCancel);
            IInterfaceObjectUpdate interfaceObjectUpdateUpdater = GetInterfaceObjectUpdateUpdater(_fncDoCancel);

            return GetDeviceStateFromInterfaceObjects(interfaceObjectDevice, interfaceObjectUpdateApp, interfaceObjectUpdateUpdater);
        }

        public static EnumDeviceState GetDeviceStateFromInterfaceObjects(IInterfaceObjectDevice _interfaceObjectDevice, IInterfaceObjectUpdate _interfaceObjectUpdateApp, IInterfaceObjectUpdate _interfaceObjectUpdateUpdater)
        {
            if (_interfaceObjectDevice == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_interfaceObjectDevice"));
            }

            if (_interfaceObjectUpdateApp == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_interfaceObjectUpdateApp"));
            }

            if (_interfaceObjectUpdateUpdater == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_interfaceObjectUpdateUpdater"));
            }

            // Can yield only dsOpenUpdate or dsUnknown; the version-based states come from
            // GetDeviceStateFromInterfaceObjectDevice.
            EnumDeviceState enNewDeviceState = EnumDeviceState.dsUnknown;
            if (IsUpdateOpen(_interfaceObjectDevice, _interfaceObjectUpdateApp, _interfaceObjectUpdateUpdater))
            {
                enNewDeviceState = EnumDeviceState.dsOpenUpdate;
            }

            return enNewDeviceState;
        }

        public static EnumDeviceState GetDeviceStateFromInterfaceObjectDevice(IInterfaceObjectDevice _interfaceObjectDevice, UInt16 _wLatestFirmwareAppVersion)
        {
            if (_interfaceObjectDevice == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_interfaceObjectDevice"));
            }

            // The latest version must pass CSInterfaceObject.IsValidVersion, otherwise an
            // ArgumentException shows it as four hex digits.
            if (!CSInterfaceObject.IsValidVersion(_wLatestFirmwareAppVersion))
            {
                throw new ArgumentException(string.Format("Argument is not valid. ['{0}' must not be '0x{1:X4}']", "_wLatestFirmwareAppVersion", _wLatestFirmwareAppVersion));
            }

            // If the device reports a version that CSInterfaceObject.IsValidVersion rejects, the
            // state stays dsUpdate.
            EnumDeviceState enNewDeviceState = EnumDeviceState.dsUpdate;
            if (CSInterfaceObject.IsValidVersion(_interfaceObjectDevice.Version))
            {
                // Example with latest 0x0105: device 0x0103 gives dsUpdate, 0x0105 gives
                // dsNoUpdate, and 0x0107 gives dsNewerFirmware. The three comparisons cover every
                // case.
                if (_wLatestFirmwareAppVersion > _interfaceObjectDevice.Version)
                {
                    enNewDeviceState = EnumDeviceState.dsUpdate;
                }
                else if (_wLatestFirmwareAppVersion == _interfaceObjectDevice.Version)
                {
                    enNewDeviceState = EnumDeviceState.dsNoUpdate;
                }
                else if (_wLatestFirmwareAppVersion < _interfaceObjectDevice.Version)
                {
                    enNewDeviceState = EnumDeviceState.dsNewerFirmware;
                }
            }

            return enNewDeviceState;
        }

        public UInt16? GetFirmwareVersionToActivate(Func<bool> _fncDoCancel)
        {
            // Stays null when the state is anything but dsOpenUpdate or the info object is
            // missing; unlike most instance methods this one does not throw on a missing info
            // object.
            UInt16? ui16Result = null;

            if (m_deviceInfo != null)
            {
                if (m_deviceInfo.State == EnumDeviceState.dsOpenUpdate)
                {
                    // In the open-update state, the version to activate is the one on the
                    // firmware-app update object, the same one IsUpdateOpen compared with the
                    // device version.
                    ui16Result = GetLoadedFirmwareVersion(_fncDoCancel);
                }
            }

            return ui16Result;
        }

        public string GetInstalledApplicationVersion(Func<bool> _fncDoCancel)
        {
            // Null when the info object supplies no device interface object; a missing info object
            // throws inside GetInterfaceObjectDevice.
            string strInstalledApplicationVersion = null;

            IInterfaceObjectDevice interfaceObjectDevice = GetInterfaceObjectDevice(_fncDoCancel);
            if (interfaceObjectDevice != null)
            {
                strInstalledApplicationVersion = interfaceObjectDevice.UserApplicationVersion;
            }

            return strInstalledApplicationVersion;
        }

        public string GetInstalledStackVersion(Func<bool> _fncDoCancel)
        {
            string strInstalledStackVersion = null;

            IInterfaceObjectDevice interfaceObjectDevice = GetInterfaceObjectDevice(_fncDoCancel);
            if (interfaceObjectDevice != null)
            {
                strInstalledStackVersion = interfaceObjectDevice.UserStackVersion;
            }

            return strInstalledStackVersion;
        }

        public UInt16? GetInstalledFirmwareVersion(Func<bool> _fncDoCancel)
        {
            // Reports the version held by the device interface object, whereas
            // GetLoadedFirmwareVersion reads the firmware-app update object.
            UInt16? ui16Result = null;

            IInterfaceObjectDevice interfaceObjectDevice = GetInterfaceObjectDevice(_fncDoCancel);
            if (interfaceObjectDevice != null)
            {
                ui16Result = interfaceObjectDevice.Version;
            }

            return ui16Result;
        }

        public IInterfaceObjectDevice GetInterfaceObjectDevice(Func<bool> _fncDoCancel)
        {
            if (m_deviceInfo == null)
            {
                throw new InvalidOperationException(string.Format("Incorrect function call. ['{0}' is 'null', but it must be initialized before]", "m_deviceInfo"));
            }

            // Each interface-object getter forwards the cancel callback so the info object can
            // abort its lookup; the result may be null.
            return m_deviceInfo.GetInterfaceObjectDevice(_fncDoCancel);
        }

        public IInterfaceObjectUpdate GetInterfaceObjectUpdate(byte _bObjectIndex, Func<bool> _fncDoCancel)
        {
            if (m_deviceInfo == null)
            {
                throw new InvalidOperationException(string.Format("Incorrect function call. ['{0}' is 'null', but it must be initialized before]", "m_deviceInfo"));
            }

            return m_deviceInfo.GetInterfaceObjectUpdate(_bObjectIndex, _fncDoCancel);
        }

        public IInterfaceObjectUpdate GetInterfaceObjectUpdateFirmwareApp(Func<bool> _fncDoCancel)
        {
            if (m_deviceInfo == null)
            {
                throw new InvalidOperationException(string.Format("Incorrect function call. ['{0}' is 'null', but it must be initialized before]", "m_deviceInfo"));
            }

            return m_deviceInfo.GetInterfaceObjectUpdateFirmwareApp(_fncDoCancel);
        }

        public IInterfaceObjectUpdate GetInterfaceObjectUpdateUpdater(Func<bool> _fncDoCancel)
        {
            if (m_deviceInfo == null)
            {
                throw new InvalidOperationException(string.Format("Incorrect function call. ['{0}' is 'null', but it must be initialized before]", "m_deviceInfo"));
            }

            return m_deviceInfo.GetInterfaceObjectUpdateUpdater(_fncDoCancel);
        }

        public UInt16? GetLoadedFirmwareVersion(Func<bool> _fncDoCancel)
        {
            // Null when no firmware-app update object is available.
            UInt16? ui16Result = null;

            IInterfaceObjectUpdate interfaceObjectUpdateApp = GetInterfaceObjectUpdateFirmwareApp(_fncDoCancel);
            if (interfaceObjectUpdateApp != null)
            {
                ui16Result = interfaceObjectUpdateApp.Version;
            }

            return ui16Result;
        }

        public UInt16? GetManufacturerIdFromProductDataBase()
        {
            return GetManufacturerIdFromProductDataBaseOfDevice(m_device);
        }

        public static UInt16? GetManufacturerIdFromProductDataBaseOfDevice(IDevice _device)
        {
            if (_device == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_device"));
            }

            // Check if ApplicationProgram is set of hardware
            if (_device.Hardware2Program.ApplicationProgram != null)
            {
                return _device.Hardware2Program.ApplicationProgram.Manufacturer.KnxManufacturerId;
            }

            // Without an application program the manufacturer comes from the product's
            // grandparent, and this chain is read without null checks.
            return _device.Product.Parent.Parent.KnxManufacturerId;
        }

        public Boolean IsMatchDevice(Boolean? _fnIsSelected, EnumDeviceState? _enStates)
        {
            if (m_deviceInfo == null)
            {
                throw new InvalidOperationException(string.Format("Incorrect function call. ['{0}' is 'null', but it must be initialized before]", "m_deviceInfo"));
            }

            // Filtering by selection and state happens in the info object; both criteria are
            // nullable.
            return m_deviceInfo.IsMatchDevice(_fnIsSelected, _enStates);
        }

        public Boolean IsUpdateOpen(Func<bool> _fncDoCancel)
        {
            bool bIsUpdateOpen = false;

            IInterfaceObjectDevice interfaceObjectDevice = GetInterfaceObjectDevice(_fncDoCancel);
            IInterfaceObjectUpdate interfaceObjectUpdateApp = GetInterfaceObjectUpdateFirmwareApp(_fncDoCancel);
            IInterfaceObjectUpdate interfaceObjectUpdateUpdater = GetInterfaceObjectUpdateUpdater(_fncDoCancel);

            // Checks all three objects here so a missing one yields false instead of the
            // ArgumentNullException the static overload throws.
            if ((interfaceObjectDevice != null) && (interfaceObjectUpdateApp != null) && (interfaceObjectUpdateUpdater != null))
            {
                bIsUpdateOpen = IsUpdateOpen(interfaceObjectDevice, interfaceObjectUpdateApp, interfaceObjectUpdateUpdater);
            }

            return bIsUpdateOpen;
        }

        public static Boolean IsUpdateOpen(IInterfaceObjectDevice _interfaceObjectDevice, IInterfaceObjectUpdate _interfaceObjectUpdateApp, IInterfaceObjectUpdate _interfaceObjectUpdateUpdater)
        {
            if (_interfaceObjectDevice == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_interfaceObjectDevice"));
            }

            if (_interfaceObjectUpdateApp == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_interfaceObjectUpdateApp"));
            }

            if (_interfaceObjectUpdateUpdater == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_interfaceObjectUpdateUpdater"));
            }

            bool bIsUpdateOpen = false;

            // Open means both the application and updater firmware are loaded and the loaded
            // application version differs from the running one. Example: loaded 0x0200 against
            // running 0x0100 gives true; equal versions give false even when both are loaded.
            if (((_interfaceObjectUpdateApp.IsFirmwareLoaded == true) &&
                    (_interfaceObjectUpdateUpdater.IsFirmwareLoaded == true) &&
                    (_interfaceObjectUpdateApp.Version != _interfaceObjectDevice.Version)))
            {
                bIsUpdateOpen = true;
            }

            return bIsUpdateOpen;
        }

        public void ResetDeviceState()
        {
            // Goes through SetDeviceState, so it throws the same InvalidOperationException when
            // the info object is missing.
            SetDeviceState(EnumDeviceState.dsUnknown);
        }

        public void ResetInterfaceObjectsOfDevice()
        {
            if (m_deviceInfo == null)
            {
                throw new InvalidOperationException(string.Format("Incorrect function call. ['{0}' is 'null', but it must be initialized before]", "m_deviceInfo"));
            }

            // Clears the interface objects held by the info object, so later getters go back to
            // the info object for fresh ones.
            m_deviceInfo.ClearInterfaceObjects();
        }

        public void ResetDeviceStateAndInterfaceObjectsOfDevice()
        {
            // The state is reset first; if the info object is missing, SetDeviceState throws
            // before any interface objects are cleared.
            ResetDeviceState();
            ResetInterfaceObjectsOfDevice();
        }

        public void SetDeviceState(EnumDeviceState _eDeviceState)
        {
            if (m_deviceInfo == null)
            {
                throw new InvalidOperationException(string.Format("Incorrect function call. ['{0}' is 'null', but it must be initialized before]", "m_deviceInfo"));
            }

            // Writes straight to the info object, so every wrapper sharing that info object sees
            // the new state.
            m_deviceInfo.State = _eDeviceState;
        }
    }
}
