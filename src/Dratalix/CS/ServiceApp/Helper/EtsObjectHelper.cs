/*
 * Orders project devices and lines for sorting. ComparableDevice wraps one device and ranks it
 * against another either by individual address or by description. The address path falls back to
 * parked status, then area and line address, then description and name. ComparableLine ranks lines
 * by their address alone. ComparerCSDevice and ComparerDevice adapt the device ranking to the
 * generic and non-generic comparer interfaces, building a fresh pair of wrappers on each call and
 * dispatching on the criterion fixed at construction, which defaults to individual address.
 */
namespace Dratalix.CS.ServiceApp.Helper
{
    #region USING_DIRECTIVES

    using System;
    using System.Collections.Generic;

    using Dratalix.CS.ServiceApp;
    using DranoTra.Ets.Sdk.Project;

    #endregion //USING_DIRECTIVES

    /// <summary>
    /// Helper class that wraps IDevice object
    /// </summary>
    public class ComparableDevice : IComparable
    {
        #region ENUMERATORS

        /// <summary>
        /// Selects the criterion used by CompareTo(ComparableDevice, EnumCompareBy) and by both
        /// comparer classes; IndividualAddress is also what the non-generic CompareTo uses.
        /// </summary>
        public enum EnumCompareBy
        {
            IndividualAddress,
            Description,
        }
        #endregion //ENUMERATORS


        #region VARIABLES

        /// <summary>
        /// The wrapped device may be null; every device ordering method in this class then returns
        /// its default of -1.
        /// </summary>
        private IDevice m_Device;

        #endregion //VARIABLES


        #region PROPERTIES

        public IDevice Device { get { return m_Device; } set { m_Device = value; } }


        #endregion //PROPERTIES


        #region CTORS

        public ComparableDevice(IDevice _device)
        {
            m_Device = _device;
        }

        #endregion CTORS


        #region FUNCTIONS

        /// <summary>
        /// Implements IComparable with the individual-address order. A null argument ranks this
        /// device first with -1, and an argument of any type other than ComparableDevice throws
        /// instead of being compared.
        /// </summary>
        public int CompareTo(Object _obj)
        {
            if (_obj == null)
            {
                return -1;
            }
            ComparableDevice compDevice = _obj as ComparableDevice;
            if (compDevice != null)
            {
                return this.CompareTo(compDevice, EnumCompareBy.IndividualAddress);
            }
            else
            {
                throw new ArgumentNullException("_obj", "Object is not a ComparableDevice");
            }
        }

        /// <summary>
        /// Dispatches to one of the ordering methods; a value outside the two enum members leaves
        /// the result at 0, so such devices compare as equal.
        /// </summary>
        public int CompareTo(ComparableDevice _compDevice, EnumCompareBy _eCompareBy)
        {
            int iRetVal = 0;
            switch (_eCompareBy)
            {
                case EnumCompareBy.IndividualAddress:
                    iRetVal = this.CompareByIndividualAddressTo(_compDevice);
                    break;

                case EnumCompareBy.Description:
                    iRetVal = this.CompareByDescriptionTo(_compDevice);
                    break;

                default:
                    break;
            }
            return iRetVal;
        }
        /// <summary>
        /// Ranks devices that have an individual address before those without one, and among
        /// devices without an address puts parked ones before unparked ones. For example, an
        /// addressed device against one without an address gives -1, and the reverse call gives 1.
        /// Returns -1 without comparing when this device, the other wrapper or its device is null.
        /// </summary>
        public int CompareByIndividualAddressTo(ComparableDevice _compDevice)
        {
            int iRetVal = -1;
            if (this.m_Device != null && _compDevice != null && _compDevice.Device != null)
            {
                // 1. check null for individual address
                if (m_Device.IndividualAddress != null)
                {
                    // The other device's Device property is checked for null above.
                    if (_compDevice.Device.IndividualAddress != null)
                    {
                        // both individual addresses are not null, compare them
                        return m_Device.IndividualAddress.Value.CompareTo(_compDevice.Device.IndividualAddress);
                    }
                    else
                    {
                        // current value is something, compared value is null -> current comes first
                        return -1;
                    }
                }
                else
                {
                    if (_compDevice.Device.IndividualAddress != null)
                    {
                        // current is null, compared is something -> current comes last
                        return 1;
                    }
                }

                // both individual addresses are null, we need to look further
                if (CSDeviceManager.IsIndividualAddressParked(this.m_Device) && CSDeviceManager.IsIndividualAddressParked(_compDevice.Device))
                {
                    // compare by area and line address and description
                    iRetVal = CompareByAreaAndLineAddressTo(_compDevice);
                    if (iRetVal == 0)
                    {
                        // compare by description
                        iRetVal = CompareByDescriptionTo(_compDevice);
                    }
                }
                else if (CSDeviceManager.IsIndividualAddressParked(this.m_Device) && !CSDeviceManager.IsIndividualAddressParked(_compDevice.Device))
                {
                    // this comes first
                    iRetVal = -1;
                }
                else if (!CSDeviceManager.IsIndividualAddressParked(this.m_Device) && CSDeviceManager.IsIndividualAddressParked(_compDevice.Device))
                {
                    // other comes first
                    iRetVal = 1;
                }
                else
                {
                    // Here both addresses are null, so this branch yields 1 only if an address
                    // appeared in the meantime. Otherwise it returns 0 for this device (unparked)
                    // against an unparked device.
                    iRetVal = 0;
                    if (m_Device.IndividualAddress == null)
                    {
                        if (_compDevice.Device.IndividualAddress != null)
                        {
                            // this is greater
                            iRetVal = 1;
                        }
                    }
                    else
                    {
                        iRetVal = -1;
                    }
                }
            }
            return iRetVal;
        }
        /// <summary>
        /// Orders by description, then by name when the descriptions are equal. The default of -1
        /// applies when either side is null.
        /// </summary>
        public int CompareByDescriptionTo(ComparableDevice _compDevice)
        {
            int iRetVal = -1;
            if (this.m_Device != null && _compDevice != null)
            {
                // 1. check description null
                if (m_Device.Description != null)
                {
                    // Culture-sensitive string comparison; a description ranks after a null
                    // description on the other device, since any string compares greater than
                    // null.
                    iRetVal = m_Device.Description.CompareTo(_compDevice.Device.Description);

                    // Equal descriptions, for example both "Lamp", are settled by the device names
                    // with the same string comparison.
                    if (iRetVal == 0)
                    {
                        iRetVal = m_Device.Name.CompareTo(_compDevice.Device.Name);
                    }
                }
                else
                {
                    // This description is null here, so the test reduces to whether the other
                    // description is null or empty, and then only the names decide; the two
                    // branches cover every case, so the -1 default never decides this path.
                    if (String.IsNullOrEmpty(m_Device.Description) && String.IsNullOrEmpty(_compDevice.Device.Description))
                    {
                        iRetVal = m_Device.Name.CompareTo(_compDevice.Device.Name);
                    }
                    else if (String.IsNullOrEmpty(m_Device.Description) && !String.IsNullOrEmpty(_compDevice.Device.Description))
                    {
                        // A device without a description comes first, as the other device
                        // ranks this one.
                        iRetVal = -1;
                    }
                }
            }
            return iRetVal;
        }
        public int CompareByAreaAndLineAddressTo(ComparableDevice _compDevice)
        {
            int iRetVal = -1;
            iRetVal = CompareByAreaAddressTo(_compDevice);
            if (iRetVal == 0)
            {
                iRetVal = CompareByLineAddressTo(_compDevice);
            }
            return iRetVal;
        }
        /// <summary>
        /// Compares the addresses of the areas that own each device's line; returns -1 when either
        /// device lacks a line or an area, or when the other wrapper is null.
        /// </summary>
        public int CompareByAreaAddressTo(ComparableDevice _compDevice)
        {
            int iRetVal = -1;
            // Both devices' Line.Area are checked for null.
            if (this.m_Device != null && this.m_Device.Line != null 
                && this.m_Device.Line.Area != null
                && _compDevice != null && _compDevice.Device.Line != null
                && _compDevice.Device.Line.Area != null)
            {
                iRetVal = this.m_Device.Line.Area.Address.CompareTo(_compDevice.Device.Line.Area.Address);
            }
            return iRetVal;
        }
        /// <summary>
        /// Compares only the line addresses and ignores the area, so equal line addresses in
        /// different areas tie here; returns -1 when either line is missing.
        /// </summary>
        public int CompareByLineAddressTo(ComparableDevice _compDevice)
        {
            int iRetVal = -1;
            if (this.m_Device != null && this.m_Device.Line != null 
                && _compDevice != null && _compDevice.Device.Line != null)
            {
                iRetVal = this.m_Device.Line.Address.CompareTo(_compDevice.Device.Line.Address);
            }
            return iRetVal;
        }
        #endregion FUNCTIONS
    }

    /// <summary>
    /// Helper class that wraps ILine object
    /// </summary>
    public class ComparableLine : IComparable
    {
        #region VARIABLES

        /// <summary>
        /// Wrapped line; when it is null, CompareTo(ComparableLine) returns 0 instead of the -1 the
        /// device methods use.
        /// </summary>
        private ILine m_Line;

        #endregion //VARIABLES


        #region PROPERTIES

        public ILine Line { get { return m_Line; } set { m_Line = value;} }


        #endregion //PROPERTIES


        #region CTORS

        public ComparableLine(ILine _line)
	    {
            m_Line = _line;
    	}

        #endregion


        #region FUNCTIONS

        /// <summary>
        /// Same contract as the device version: null gives -1, and an argument that is not a
        /// ComparableLine throws.
        /// </summary>
        public int CompareTo(Object _obj)
        {
            if (_obj == null)
            {
                return -1;
            }
            ComparableLine compLine = _obj as ComparableLine;
            if (compLine != null)
            {
                return this.CompareTo(compLine);
            }
            else
            {
                throw new ArgumentNullException("_obj", "Object is not a ComparableLine");
            }
        }

        /// <summary>
        /// Orders by line address alone; returns 0, as if equal, when this line, the other wrapper
        /// or its line is null.
        /// </summary>
        public int CompareTo(ComparableLine _compLine)
        {
            int iRetVal = 0;
            if (this.m_Line != null && _compLine != null && _compLine.Line != null)
            {
                iRetVal = this.m_Line.Address.CompareTo(_compLine.Line.Address);
            }
            return iRetVal;
        }

        #endregion //FUNCTIONS
    }

    /// <summary>
    /// Compares two CS-Devices
    /// </summary>
    public class ComparerCSDevice : IComparer<ICSDevice>, System.Collections.IComparer
    {
        #region VARIABLES
        /// <summary>
        /// Criterion fixed at construction; it selects which ComparableDevice method each Compare
        /// call uses.
        /// </summary>
        private ComparableDevice.EnumCompareBy m_eCompareBy;
        #endregion //VARIABLES

        #region CTORS
        /// <summary>
        /// The parameterless constructor sorts by individual address.
        /// </summary>
        public ComparerCSDevice()
            : this(ComparableDevice.EnumCompareBy.IndividualAddress)
        {
        }
        public ComparerCSDevice(ComparableDevice.EnumCompareBy _eCompareBy)
        {
            m_eCompareBy = _eCompareBy;
        }
        #endregion CTORS

        #region IComparer4ICSDevice Members

        /// <summary>
        /// Non-generic entry point: returns 0 when either argument is not an ICSDevice, which
        /// includes null, so such pairs are treated as equal.
        /// </summary>
        public int Compare(object x, object y)
        {
            int iRetVal = 0;
            if (x is ICSDevice && y is ICSDevice)
            {
                iRetVal = this.Compare(x as ICSDevice, y as ICSDevice);
            }
            return iRetVal;
        }

        /// <summary>
        /// Unwraps each ICSDevice to its IDevice and wraps that in a new ComparableDevice on every
        /// call. It calls the ordering methods directly, with the same dispatch as
        /// CompareTo(ComparableDevice, EnumCompareBy); a null argument or an unknown criterion
        /// yields 0.
        /// </summary>
        public int Compare(ICSDevice x, ICSDevice y)
        {
            int iRetVal = 0;
            if (x != null && y != null)
            {
                ComparableDevice devCurr = new ComparableDevice(x.Device);
                ComparableDevice devNew = new ComparableDevice(y.Device);

                switch (m_eCompareBy)
                {
                    case ComparableDevice.EnumCompareBy.IndividualAddress:
                        iRetVal = devCurr.CompareByIndividualAddressTo(devNew);
                        break;
                    case ComparableDevice.EnumCompareBy.Description:
                        iRetVal = devCurr.CompareByDescriptionTo(devNew);
                        break;
                    default:
                        break;
                }
            }
            return iRetVal;
        }
        #endregion

    }

    /// <summary>
    /// Compares two IDevices
    /// </summary>
    public class ComparerDevice : IComparer<IDevice>, System.Collections.IComparer
    {
        #region VARIABLES
        /// <summary>
        /// Criterion fixed at construction, selecting the ComparableDevice method used for each
        /// pair.
        /// </summary>
        private ComparableDevice.EnumCompareBy m_eCompareBy;
        #endregion //VARIABLES

        #region CTORS
        /// <summary>
        /// The parameterless constructor sorts by individual address.
        /// </summary>
        public ComparerDevice()
            : this(ComparableDevice.EnumCompareBy.IndividualAddress)
        {
        }
        public ComparerDevice(ComparableDevice.EnumCompareBy _eCompareBy)
        {
            m_eCompareBy = _eCompareBy;
        }
        #endregion CTORS

        #region IComparer4IDevice Members

        /// <summary>
        /// Declared virtual so a subclass can replace the non-generic path; the generic
        /// Compare(IDevice, IDevice) is not virtual and keeps its behaviour. Arguments that are not
        /// IDevice, including null, compare as 0.
        /// </summary>
        virtual public int Compare(object x, object y)
        {
            int iRetVal = 0;
            if (x is IDevice && y is IDevice)
            {
                iRetVal = this.Compare(x as IDevice, y as IDevice);
            }
            return iRetVal;
        }
        /// <summary>
        /// Works like ComparerCSDevice.Compare but wraps the IDevice arguments directly, with no
        /// unwrapping step; a null argument or an unknown criterion yields 0.
        /// </summary>
        public int Compare(IDevice x, IDevice y)
        {
            int iRetVal = 0;
            if (x != null && y != null)
            {
                ComparableDevice devCurr = new ComparableDevice(x);
                ComparableDevice devNew = new ComparableDevice(y);

                switch (m_eCompareBy)
                {
                    case ComparableDevice.EnumCompareBy.IndividualAddress:
                        iRetVal = devCurr.CompareByIndividualAddressTo(devNew);
                        break;
                    case ComparableDevice.EnumCompareBy.Description:
                        iRetVal = devCurr.CompareByDescriptionTo(devNew);
                        break;
                    default:
                        break;
                }
            }
            return iRetVal;
        }
        #endregion

    }

}
