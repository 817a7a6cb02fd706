/*
 * Holds the per-device state used for a firmware update: selection and error flags, hardware type,
 * priority, download and loaded-firmware type, device state, and lists of interface objects,
 * change log and release notes. The hardware type is kept both as the raw byte array and as a
 * cached 64-bit number, and both the HardwareType setter and the main constructor recompute the
 * number. Interface objects are added through typed wrappers and found by object index or by
 * update usage with a linear scan. Every lookup takes an optional cancel callback that is polled
 * before each element; a cancel stops the search early and makes it return null. IsMatchDevice
 * filters devices by selection and by a set of state flags.
 */
using System;
using System.Collections.Generic;




namespace Dratalix.CS.ServiceApp
{
  public class CSDeviceInfo : IDeviceInfo
  {
    private bool m_fIsSelected;
    private bool m_fError;
    /// <summary>
    /// Assigned by reference, so changing the bytes of an array after assigning it does not update
    /// m_lHardwareType.
    /// </summary>
    private byte[] m_baHardwareType;
    /// <summary>
    /// Cached numeric form of m_baHardwareType; it is 0 whenever the conversion throws.
    /// </summary>
    private UInt64 m_lHardwareType;
    private UInt32 m_nPriority;
    private EnumDownloadType m_eDownloadType;
    private EnumLoadedFirmwareType m_eLoadedFirmwareType;
    private EnumDeviceState m_eDeviceState;
    private List<IInterfaceObject> m_liInterfaceObjects;
    private List<string> m_liChangeLog;
    private List<string> m_liReleaseNotes;



    public bool IsSelected
    {
      get { return m_fIsSelected; }
      set { m_fIsSelected = value; }
    }


    public bool Error
    {
      get { return m_fError; }
      set { m_fError = value; }
    }


    public byte[] HardwareType
    {
      get { return m_baHardwareType; }
      // The number is recomputed on every assignment, so HardwareTypeAsLong always belongs to the
      // array most recently assigned through this setter.
      set
      {
        m_baHardwareType = value;
        m_lHardwareType = GetHardwareTypeAsLong(value);
      }
    }


    public UInt64 HardwareTypeAsLong
    {
      get { return m_lHardwareType; }
    }



    public UInt32 Priority
    {
      get { return m_nPriority; }
      set { m_nPriority = value; }
    }


    public EnumDownloadType DLType
    {
      get { return m_eDownloadType; }
      set { m_eDownloadType = value; }
    }


    public EnumLoadedFirmwareType LoadedFirmwareType
    {
      get { return m_eLoadedFirmwareType; }
      set { m_eLoadedFirmwareType = value; }
    }


    /// <summary>
    /// The list object itself is returned, so callers can add or remove items directly without
    /// going through the Add methods.
    /// </summary>
    public List<IInterfaceObject> InterfaceObjects
    {
      get { return m_liInterfaceObjects; }
    }


    public EnumDeviceState State
    {
      get { return m_eDeviceState; }
      set { m_eDeviceState = value; }
    }


    public List<string> ChangeLog
    {
      get { return m_liChangeLog; }
    }


    public List<string> ReleaseNotes
    {
      get { return m_liReleaseNotes; }
    }



    /// <summary>
    /// Defaults are: not selected, no error, a six-byte hardware type, priority 0,
    /// load-and-activate, no loaded firmware, unknown state and empty lists.
    /// </summary>
    public CSDeviceInfo()
      : this(false,
             false,
             new byte[6],
             0,
             EnumDownloadType.dtLoadAndActivate,
             EnumLoadedFirmwareType.None,
             EnumDeviceState.dsUnknown,
             new List<IInterfaceObject>(),
             new List<string>(),
             new List<string>())
    {
      // Nothing to do here...
    }


    /// <summary>
    /// The lists are copied into new List instances, so adding or removing items on the copy leaves
    /// the source untouched. The list elements and the hardware-type array are still shared with
    /// the source. A null list on the source makes the List constructor throw
    /// ArgumentNullException.
    /// </summary>
    public CSDeviceInfo(IDeviceInfo _deviceInfo)
      : this(_deviceInfo.IsSelected,
             _deviceInfo.Error,
             _deviceInfo.HardwareType, 
             _deviceInfo.Priority,
             _deviceInfo.DLType,
             _deviceInfo.LoadedFirmwareType,
             _deviceInfo.State,
             new List<IInterfaceObject>(_deviceInfo.InterfaceObjects), 
             new List<string>(_deviceInfo.ChangeLog),
             new List<string>(_deviceInfo.ReleaseNotes))
    {
      // Nothing to do here...
    }


    public CSDeviceInfo(bool _fIsSelected,
                        bool _fError,
                        byte[] _baHardwareType, 
                        uint _nPriority,
                        EnumDownloadType _eDownloadType,
                        EnumLoadedFirmwareType _eLoadedFirmwareType,
                        EnumDeviceState _eDeviceState,
                        List<IInterfaceObject> _liInterfaceObjects,
                        List<string> _liChangeLog,
                        List<string> _liReleaseNotes)
    {
      m_fIsSelected           = _fIsSelected;
      m_fError                = _fError;
      m_baHardwareType        = _baHardwareType;
      m_lHardwareType         = GetHardwareTypeAsLong( _baHardwareType );
      m_nPriority             = _nPriority;
      m_eDownloadType         = _eDownloadType;
      m_eLoadedFirmwareType   = _eLoadedFirmwareType;
      m_eDeviceState          = _eDeviceState;
      // Null lists are replaced with empty ones, so the list properties and the Add and Clear
      // methods never see null after construction.
      m_liInterfaceObjects    = _liInterfaceObjects == null ? new List<IInterfaceObject>() : _liInterfaceObjects;
      m_liChangeLog           = _liChangeLog        == null ? new List<string>()           : _liChangeLog;
      m_liReleaseNotes        = _liReleaseNotes     == null ? new List<string>()           : _liReleaseNotes;
    }


    /// <summary>
    /// Every exception from the conversion is swallowed and 0 is returned instead, so a failing
    /// conversion never makes a constructor or the HardwareType setter throw.
    /// </summary>
    private UInt64 GetHardwareTypeAsLong(byte[] _baHardwareType)
    {
      ulong lReturnValue = 0;

      try
      {
        lReturnValue = CSHelper.GetLongFromSmallerByteArray(_baHardwareType);
      }
      catch
      {
        // Nothing to do here...
      }

      return lReturnValue;
    }


    public void AddInterfaceObjectDevice(IInterfaceObjectDevice _interfaceObject)
    {
      AddInterfaceObject(_interfaceObject);
    }


    public void AddInterfaceObjectUpdate(IInterfaceObjectUpdate _interfaceObject)
    {
      AddInterfaceObject(_interfaceObject);
    }


    private void AddInterfaceObject(IInterfaceObject _interfaceObject)
    {
      m_liInterfaceObjects.Add(_interfaceObject);
    }


    public void ClearInterfaceObjects()
    {
      m_liInterfaceObjects.Clear();
    }


    /// <summary>
    /// Looks up the object at the fixed device index. The as-cast yields null when the object found
    /// there is not an IInterfaceObjectDevice.
    /// </summary>
    public IInterfaceObjectDevice GetInterfaceObjectDevice(Func<bool> _fncDoCancel)
    {
      return GetInterfaceObject(ConstsIntObj.bINTERFACE_OBJECT_INDEX_DEVICE, _fncDoCancel) as IInterfaceObjectDevice;
    }


    public IInterfaceObjectUpdate GetInterfaceObjectUpdate(byte _bObjectIndex, Func<bool> _fncDoCancel)
    {
      return GetInterfaceObject(_bObjectIndex, _fncDoCancel) as IInterfaceObjectUpdate;
    }


    /// <summary>
    /// Returns the first update object, in list order, whose usage is Application or
    /// ApplicationAndStack. It returns null when no such object exists or when cancellation is
    /// requested. Cancellation is checked both inside InterfaceObjectsUpdate and in this loop.
    /// </summary>
    public IInterfaceObjectUpdate GetInterfaceObjectUpdateFirmwareApp(Func<bool> _fncDoCancel)
    {
      IInterfaceObjectUpdate io = null;

      foreach (var item in InterfaceObjectsUpdate(_fncDoCancel))
      {
        if (IsCanceled(_fncDoCancel))
        {
          break;
        }

        if (item.Usage == EnumUpdateFileUsage.Application ||
            item.Usage == EnumUpdateFileUsage.ApplicationAndStack)
        {
          io = item;
          break;
        }
      }

      return io;
    }


    /// <summary>
    /// Same scan as GetInterfaceObjectUpdateFirmwareApp, but it looks for the first object whose
    /// usage is Updater.
    /// </summary>
    public IInterfaceObjectUpdate GetInterfaceObjectUpdateUpdater(Func<bool> _fncDoCancel)
    {
      IInterfaceObjectUpdate io = null;

      foreach (var item in InterfaceObjectsUpdate(_fncDoCancel))
      {
        // Was a cancellation requested?
        if (IsCanceled(_fncDoCancel))
        {
          break;
        }

        if (item.Usage == EnumUpdateFileUsage.Updater )
        {
          io = item;
          break;
        }
      }
      
      return io;
    }


    public bool HasInterfaceObjects()
    {
      return m_liInterfaceObjects.Count > 0;
    }


    /// <summary>
    /// This is a lazy iterator: the list is walked only as the caller enumerates it, and changing
    /// m_liInterfaceObjects during enumeration makes List throw InvalidOperationException. Objects
    /// that are not update objects are skipped, and a cancel ends the sequence without an error.
    /// </summary>
    public IEnumerable<IInterfaceObjectUpdate> InterfaceObjectsUpdate(Func<bool> _fncDoCancel)
    {
      foreach (var baseIO in m_liInterfaceObjects)
      {
        // Was a cancellation requested?
        if (IsCanceled(_fncDoCancel))
        {
          break;
        }
       
        if (baseIO is IInterfaceObjectUpdate io)
        {
          yield return io;
        }
      }
      yield break;
    }


    /// <summary>
    /// A null argument means that criterion is ignored, so IsMatchDevice(null, null) is always
    /// true. _enStates is treated as a set of flags: the device matches when every bit of its state
    /// is set in it. A state whose value is zero matches any set, because HasFlag of zero is always
    /// true.
    /// </summary>
    public bool IsMatchDevice(bool? _fnIsSelected, EnumDeviceState? _enStates)
    {
      bool bIsMatching = true;

      if (_fnIsSelected.HasValue && _fnIsSelected.Value != IsSelected)
      {
        bIsMatching = false;
      }

      if (_enStates.HasValue && !_enStates.Value.HasFlag(m_eDeviceState))
      {
        bIsMatching = false;
      }

      return bIsMatching;
    }


    private IInterfaceObject GetInterfaceObject(byte _bObjectIndex, Func<bool> _fncDoCancel)
    {
      return GetInterfaceObject(m_liInterfaceObjects, _bObjectIndex, _fncDoCancel);
    }


    /// <summary>
    /// Linear search that returns the first item whose ObjectIndex equals the index; later items
    /// with the same index are never returned. It returns null when nothing matches or when cancel
    /// is requested before the match is reached.
    /// </summary>
    private IInterfaceObject GetInterfaceObject(IEnumerable<IInterfaceObject> _liInterfaceObjects, byte _bObjectIndex, Func<bool> _fncDoCancel)
    {
      IInterfaceObject io = null;
      foreach (var item in _liInterfaceObjects)
      {
        // Was cancellation requested?
        if (IsCanceled(_fncDoCancel))
        {
          break;
        }

        if (item.ObjectIndex == _bObjectIndex)
        {
          io = item;
          break;
        }
      }
      return io;
    }


    /// <summary>
    /// A null callback means no cancellation; only an explicit true cancels.
    /// </summary>
    private bool IsCanceled(Func<bool> _fncDoCancel)
    {
      return _fncDoCancel?.Invoke() == true;
    }
  }
}
