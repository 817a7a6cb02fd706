/*
 * Constants for interface-object indexes, types and property IDs, and a device interface object
 * that holds the identity and version data read from a device. CSInterfaceObjectDevice keeps raw
 * byte arrays as given and derives a build ID, stack and application version strings, and a
 * hardware version from them. The full constructor computes the build ID before the two version
 * strings because both string builders read that field. The three shorter constructors chain down
 * to the full one and supply zero-filled arrays of the expected sizes.
 */
using System;

namespace Dratalix.CS.ServiceApp
{
  /// <summary>
  /// Index 0xFF and type 0xFFFF serve as the invalid markers for index and type.
  /// </summary>
  public class ConstsIntObj
  {
    public const byte bINTERFACE_OBJECT_INDEX_INVALID = 0xFF;
    public const byte bINTERFACE_OBJECT_INDEX_DEVICE = 0x00;
    public const byte bINTERFACE_OBJECT_INDEX_APPLICATION_PROGRAM_1 = 0x04;

    public const ushort wINTERFACE_OBJECT_TYPE_INVALID = 0xFFFF;
    public const ushort wINTERFACE_OBJECT_TYPE_APPLICATION_PROGRAM_1 = 0x0003;

    public const ushort wINTERFACE_OBJECT_TYPE_UPDATE = 55555; // This is a pseudo interface object type because of the Update-Capsule

    public const byte bPID_OBJECT_TYPE = 0x01;
    public const byte bPID_OBJECT_NAME = 0x02;
    public const byte bPID_LOAD_STATE_CONTROL = 0x05;
    public const byte bPID_TABLE_REFERENCE = 0x07;
    public const byte bPID_SERIAL_NUMBER = 0x0B;
    public const byte bPID_MANUFACTURER_ID = 0x0C;
    public const byte bPID_PROGRAM_VERSION = 0x0D;
    public const byte bPID_VERSION = 0x19;
    public const byte bPID_MCB_TABLE = 0x1B;

    public const byte bPID_IO_LIST = 0x47;
    public const byte bPID_HARDWARE_TYPE = 0x4E;

    public const byte bPID_SW_VERSION = 0xC9;

    public const byte bPID_SCHEMA_VERSION = 0xCA;

    public const byte bPID_DRATALIX_HARDWARE_REFERENCE = 0xCB;
    /// <summary>
    /// The hardware reference length of 8 bytes is reused as the maximum extra data size for
    /// load-state writes and as the upper bound accepted when extracting the hardware version.
    /// </summary>
    public const byte bSIZE_DRATALIX_HARDWARE_REFERENCE = 8;

    public const byte bPID_UPDATE_CONTROL = 0xCE;

  }

  /// <summary>
  /// Always created with interface-object index 0 and a null second base argument; the arrays
  /// passed in are stored without copying.
  /// </summary>
  public class CSInterfaceObjectDevice : CSInterfaceObject, IInterfaceObjectDevice
  {
    /// <summary>Manufacturer ID</summary>
    public ushort ManufacturerId => m_wManufacturerId;
    public byte[] HardwareType => m_baHardwareType;
    public byte[] SerialNumber => m_baSerialNumber;
    
    /// <summary>Version of KNX stack and user application</summary>
    public byte[] SwVersion => m_baSwVersion;
    /// <summary>Build ID of KNX stack and user application</summary>
    public byte[] BuildId => m_baBuildId;
    public ushort SchemaVersion => m_wSchemaVersion;
    /// <summary>DRATALIX specific HardwareReference</summary>
    public byte[] HardwareReference => m_baHardwareReference;
    /// <summary>
    /// Recomputed on every access from the current hardware reference array, so it yields 0 when
    /// that array is null, empty or longer than 8 bytes.
    /// </summary>
    public byte HardwareVersion => GetHardwareVersionFromHardwareReference(m_baHardwareReference);

    public string UserStackVersion => m_sUserStackVersion;
    public string UserApplicationVersion => m_sUserApplicationVersion;

    #region Fields

    private ushort m_wManufacturerId;
    private byte[] m_baHardwareType;
    private byte[] m_baSerialNumber;
    private byte[] m_baSwVersion;
    private byte[] m_baBuildId;
    private ushort m_wSchemaVersion;
    private byte[] m_baHardwareReference;

    private string m_sUserStackVersion;
    private string m_sUserApplicationVersion;

    #endregion

    #region Base

    public CSInterfaceObjectDevice() : this(ConstsIntObj.wINTERFACE_OBJECT_TYPE_INVALID) { }
    /// <summary>
    /// The defaults are zero-filled arrays of 6, 6, 10 and 8 bytes, so the software version slices
    /// at offsets 0, 3 and 6 below fit exactly.
    /// </summary>
    public CSInterfaceObjectDevice(ushort _wVersion) : this(_wVersion, 0, new byte[6], new byte[6], new byte[10], ConstsIntObj.wINTERFACE_OBJECT_TYPE_INVALID, new byte[ConstsIntObj.bSIZE_DRATALIX_HARDWARE_REFERENCE]) { }

    public CSInterfaceObjectDevice(ushort _wVersion, ushort _wManufacturerId, byte[] _baHardwareType, byte [] _baSerialNumber, byte[] _baSwVersion, ushort _wSchemaVersion, byte[] _baHardwareReference)
      : this(EnumbLoadState.Loaded, _wVersion, _wManufacturerId, _baHardwareType, _baSerialNumber, _baSwVersion, _wSchemaVersion, _baHardwareReference)
    { }

    /// <summary>
    /// Load state defaults to Loaded through the shorter overloads; only this constructor lets the
    /// caller choose it.
    /// </summary>
    public CSInterfaceObjectDevice(EnumbLoadState _eLoadState, ushort _wVersion, ushort _wManufacturerId, byte[] _baHardwareType, byte [] _baSerialNumber, byte[] _baSwVersion, ushort _wSchemaVersion, byte[] _baHardwareReference)
      : base(ConstsIntObj.bINTERFACE_OBJECT_INDEX_DEVICE, null, _eLoadState, _wVersion)
    {
      m_wManufacturerId = _wManufacturerId;
      m_baHardwareType = _baHardwareType;
      m_baSerialNumber = _baSerialNumber;
      m_baSwVersion = _baSwVersion;
      m_wSchemaVersion = _wSchemaVersion;
      m_baHardwareReference = _baHardwareReference;

      // Must run before the two string builders below, which read m_baBuildId; moving it after
      // them would pass a null build ID.
      m_baBuildId = GetBuildIdFromSwVersion(m_baSwVersion);
      m_sUserStackVersion = GetStackVersionAsStringFromSwVersion(m_baSwVersion);
      m_sUserApplicationVersion = GetAppVersionAsStringFromSwVersion(m_baSwVersion);
    }

    #endregion Base

    /// <summary>
    /// Copies bytes 6 through 9 of the software version; Array.Copy throws ArgumentException if the
    /// array is shorter than 10 bytes and ArgumentNullException if it is null.
    /// </summary>
    private byte[] GetBuildIdFromSwVersion(byte[] _baSwVersion)
    {
      var baBuildId = new byte[4];
      Array.Copy(_baSwVersion, 6, baBuildId, 0, baBuildId.Length);
      return baBuildId;
    }
    /// <summary>
    /// The stack version is bytes 0 to 2 of the software version, the application version bytes 3
    /// to 5.
    /// </summary>
    private byte[] GetStackVersionFromSwVersion(byte[] _baSwVersion)
    {
      var baStackVersion = new byte[3];
      Array.Copy(_baSwVersion, 0, baStackVersion, 0, baStackVersion.Length);
      return baStackVersion;
    }
    private byte[] GetAppVersionFromSwVersion(byte[] _baSwVersion)
    {
      var baAppVersion = new byte[3];
      Array.Copy(_baSwVersion, 3, baAppVersion, 0, baAppVersion.Length);
      return baAppVersion;
    }

    /// <summary>
    /// Combines the 3-byte version slice with the 4-byte build ID already stored in the field.
    /// </summary>
    private string GetStackVersionAsStringFromSwVersion(byte[] _baSwVersion)
    {
      return CSHelper.MakeVersionStringFromArray(GetStackVersionFromSwVersion(_baSwVersion), m_baBuildId);
    }
    private string GetAppVersionAsStringFromSwVersion(byte[] _baSwVersion)
    {
      return CSHelper.MakeVersionStringFromArray(GetAppVersionFromSwVersion(_baSwVersion), m_baBuildId);
    }

    /// <summary>
    /// Static because it depends only on its argument; it returns 0 instead of throwing for
    /// unusable input.
    /// </summary>
    private static byte GetHardwareVersionFromHardwareReference(byte[] _baHardwareReference)
    {
      byte bHardwareVersion = 0x00;
      // 配列の最後の値がハードウェアのバージョンです。
      if ((_baHardwareReference != null) && (_baHardwareReference.Length >= 1) && (_baHardwareReference.Length <= ConstsIntObj.bSIZE_DRATALIX_HARDWARE_REFERENCE))
      {
        // For the standard 8-byte reference this reads index 7; a 1-byte reference yields its only
        // byte.
        bHardwareVersion = _baHardwareReference[_baHardwareReference.Length - 1];
      }
      return bHardwareVersion;
    }

  }
}
