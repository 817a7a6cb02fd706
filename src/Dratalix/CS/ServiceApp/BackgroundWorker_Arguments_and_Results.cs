/*
 * Immutable carriers that pass input to background workers and hand their outcome back: a wait
 * worker's duration with an arbitrary pass-through object, a firmware update's data manager and
 * device list, and the device counts and flags that factory-reset and firmware-update runs
 * produce. Every value is set once in a constructor and read through getter-only properties, so a
 * worker and the code that consumes its result cannot change what the other sees after
 * construction. Each parameterless constructor chains to the full one with zeros, false and nulls.
 */
using System.Collections.Generic;


using Dratalix.CS.ServiceApp.Data;

namespace Dratalix.CS.ServiceApp
{
  /// <summary>
  /// Input for a wait worker; the pass-through object is stored as given and is not inspected, so
  /// it can travel from caller to result unchanged.
  /// </summary>
  public class CSWaitWorkerArgs
  {
    public int TimeToWaitInSeconds => m_nTimeToWaitInSeconds;

    public object ObjectPassThrough => m_objPassThrough;

    #region Fields

    private int m_nTimeToWaitInSeconds;

    private object m_objPassThrough;

    #endregion

    #region Base

    public CSWaitWorkerArgs() : this(0, null) { }

    /// <summary>
    /// A negative or zero wait time is accepted as is; no range check is made here.
    /// </summary>
    public CSWaitWorkerArgs(int _nTimeToWaitInSeconds, object _objPassThrough)
    {
      m_nTimeToWaitInSeconds = _nTimeToWaitInSeconds;
      m_objPassThrough = _objPassThrough;
    }

    #endregion Base
  }

  /// <summary>
  /// The device list is kept by reference, not copied, so changes the caller makes to that list
  /// later are visible to the worker reading it.
  /// </summary>
  public class CSUpdateFirmwareWorkerArgs
  {

    public IUpdateDataManager UpdateDataManager => m_updateDataManager;

    public List<ICSDevice> Devices => m_liDevices;

    #region Fields

    private IUpdateDataManager m_updateDataManager;

    private List<ICSDevice> m_liDevices;

    #endregion

    #region Base

    public CSUpdateFirmwareWorkerArgs() : this(null, null) { }

    /// <summary>
    /// Either argument may be null, which is exactly what the parameterless constructor passes.
    /// </summary>
    public CSUpdateFirmwareWorkerArgs(IUpdateDataManager _updateDataManager, List<ICSDevice> _liDevices)
    {
      m_updateDataManager = _updateDataManager;
      m_liDevices = _liDevices;
    }

    #endregion Base

  }

  /// <summary>
  /// Outcome counts of a factory-reset run; the default instance reports zero completed and zero
  /// failed devices.
  /// </summary>
  public class CSFactoryResetWorkerResult
  {
    public int CompletedDevices => m_nCompletedDevices;

    public int CountFailedDevices => m_nCountFailedDevices;

    #region Fields

    private int m_nCompletedDevices;

    private int m_nCountFailedDevices;

    #endregion

    #region Base

    public CSFactoryResetWorkerResult() : this(0, 0) { }

    public CSFactoryResetWorkerResult(int _nCompletedDevices, int _nCountFailedDevices)
    {
      m_nCompletedDevices = _nCompletedDevices;
      m_nCountFailedDevices = _nCountFailedDevices;
    }

    #endregion Base
  }

  /// <summary>
  /// Outcome of a firmware-update run, adding the devices to check afterwards, a downgrade flag and
  /// the largest activation time across the devices.
  /// </summary>
  public class CSUpdateFirmwareWorkerResult
  {
    public int CompletedDevices => m_nCompletedDevices;

    public int CountFailedDevices => m_nCountFailedDevices;

    /// <summary>
    /// Getter-only auto-property, assignable only in the constructor, like the field-backed
    /// properties beside it.
    /// </summary>
    public List<ICSDevice> CheckableDevicesAfterUpdate { get; }

    public bool IsAtLeastOneDowndate => m_fIsAtLeastOneDowndate;

    public int MaxActivationDurationInSeconds => m_nMaxActivationDurationInSeconds;

    #region Fields

    private int m_nCompletedDevices;

    private int m_nCountFailedDevices;

    private bool m_fIsAtLeastOneDowndate;

    private int m_nMaxActivationDurationInSeconds;

    #endregion

    #region Base

    /// <summary>
    /// The default instance has a null device list, so readers must handle null rather than assume
    /// an empty list.
    /// </summary>
    public CSUpdateFirmwareWorkerResult() : this(0, 0, null, false, 0) { }

    public CSUpdateFirmwareWorkerResult(int _nCompletedDevices, int _nCountFailedDevices, List<ICSDevice> _liCheckableDevicesAfterUpdate,
      bool _fIsAtLeastOneDowndate,
      int _nMaxActivationDurationInSeconds)
    {
      m_nCompletedDevices = _nCompletedDevices;
      m_nCountFailedDevices = _nCountFailedDevices;
      CheckableDevicesAfterUpdate = _liCheckableDevicesAfterUpdate;
      m_fIsAtLeastOneDowndate = _fIsAtLeastOneDowndate;

      m_nMaxActivationDurationInSeconds = _nMaxActivationDurationInSeconds;
    }
    #endregion Base
  }

  /// <summary>
  /// Mirrors the wait-worker arguments, so the pass-through object given at the start can be
  /// returned with the time actually waited.
  /// </summary>
  public class CSWaitWorkerResult
  {
    public int TimeWaitedInSeconds => m_nTimeWaitedInSeconds;

    public object ObjectPassThrough => m_objPassThrough;

    #region Fields

    private int m_nTimeWaitedInSeconds;

    private object m_objPassThrough;

    #endregion

    #region Base

    public CSWaitWorkerResult() : this(0, null) { }

    public CSWaitWorkerResult(int _nTimeWaitedInSeconds, object _objPassThrough)
    {
      m_nTimeWaitedInSeconds = _nTimeWaitedInSeconds;
      m_objPassThrough = _objPassThrough;
    }

    #endregion Base
  }
}
