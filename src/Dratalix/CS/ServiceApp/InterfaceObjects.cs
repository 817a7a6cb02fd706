/*
 * Static helpers that read and write properties of device interface objects through an
 * IDeviceManagement connection. Each public accessor throws ArgumentNullException for a null
 * connection, fixes the property ID, property type, start element and element count, and goes
 * through ReadProperty, which derives the byte length from the type and count. Accessors that
 * return a ushort pass through ReadPropertyAsWord, which insists on exactly two bytes. The control
 * and function writes build a fixed-size buffer and return the status byte from the device
 * management call. CSInterfaceObjects builds on these to query the device object's
 * interface-object list.
 */
using System;

using DranoTra.Ets.Sdk.Network;
using DranoTra.Ets.Common.Types;
using Knx.Ets.Common.Types.Enumerations;
using System.IO;

namespace Dratalix.CS.ServiceApp
{
  /// <summary>
  /// Both queries target the device object at index 0 and its interface-object list property.
  /// </summary>
  public static class CSInterfaceObjects
  {
    private static string sTYPE_NAME = typeof(CSInterfaceObjects).ToString();

    /// <summary>Returns the maximum number of interface objects by reading the PID_IO_LIST PropertyDescriptor. The 'MaxElements' property holds the maximum number of interface objects.</summary>
    public static ushort GetMaxNumberOfInterfaceObjectsFromDeviceObjectPropertyIoList(IDeviceManagement _devMgmnt)
    {
      if (_devMgmnt == null) { throw new ArgumentNullException($"Argument is not valid. ['{nameof(_devMgmnt)}' must not be 'null']"); }
      byte bObjectIndex = ConstsIntObj.bINTERFACE_OBJECT_INDEX_DEVICE;
      var bPropertyId = ConstsIntObj.bPID_IO_LIST;

      // The descriptor call has no size check, unlike the word reads.
      return CSPropertyAccess.ReadPropertyDescriptorById(_devMgmnt, bObjectIndex, bPropertyId).MaxElements;
    }

    /// <summary>Returns the number of interface objects by reading the PID_IO_LIST property in the device object.</summary>
    public static ushort GetNumberOfInterfaceObjectsFromDeviceObjectPropertyIoList(IDeviceManagement _devMgmnt)
    {
      if (_devMgmnt == null) { throw new ArgumentNullException($"Argument is not valid. ['{nameof(_devMgmnt)}' must not be 'null']"); }
      byte bObjectIndex = ConstsIntObj.bINTERFACE_OBJECT_INDEX_DEVICE;

      // Reads element 0 rather than 1, the element this method treats as the count of interface
      // objects.
      return CSPropertyAccess.ReadPropertyIoList_Element(_devMgmnt, bObjectIndex, 0);
    }
  }

  public static class CSPropertyAccess
  {
    private static string sTYPE_NAME = typeof(CSPropertyAccess).ToString();

    static string sERROR_INVALID_DATA_SIZE = "Invalid size of data";

    /// <summary>
    /// The expected length equals per-element byte count times element count; for example 13
    /// elements of a one-byte type request 13 bytes.
    /// </summary>
    private static byte[] ReadProperty(IDeviceManagement _devMgmnt, byte _bObjectIndex, byte _bPropertyId, PropType _ePropertyType, ushort _wStartElement, ushort _wCount)
    {
      // The cast to uint makes the product uint, so it does not wrap at ushort for large counts.
      uint dwLength = (uint)_ePropertyType.GetByteCountForReadAccess() * _wCount;
      return _devMgmnt.ReadProperty(_bObjectIndex, _bPropertyId, _ePropertyType, _wStartElement, _wCount, dwLength);
    }

    /// <summary>
    /// Any response whose length is not exactly 2 throws InvalidDataException instead of returning
    /// a partial value.
    /// </summary>
    private static ushort ReadPropertyAsWord(IDeviceManagement _devMgmnt, byte _bObjectIndex, byte _bPropertyId, PropType _ePropertyType, ushort _wStartElement, ushort _wCount)
    {
      ushort wProperty = 0;
      byte[] baPropertyData = ReadProperty(_devMgmnt, _bObjectIndex, _bPropertyId, _ePropertyType, _wStartElement, _wCount);
      if (baPropertyData.Length == 2)
      {
        wProperty = CSHelper.GetWordFromByteArray(baPropertyData, 0);
      }
      else
      {
        throw new InvalidDataException(sERROR_INVALID_DATA_SIZE);
      }

      return wProperty;
    }


    /// <summary>
    /// A thin pass-through kept only to add the null check before the device call.
    /// </summary>
    public static IPropertyDescriptor ReadPropertyDescriptorById(IDeviceManagement _devMgmnt, byte _bObjectIndex, byte _bPropertyId)
    {
      if (_devMgmnt == null) { throw new ArgumentNullException($"Argument is not valid. ['{nameof(_devMgmnt)}' must not be 'null']"); }

      var oPropertyDescriptor = _devMgmnt.ReadPropertyDescriptorById(_bObjectIndex, _bPropertyId);
      return oPropertyDescriptor;
    }

    /// <summary>
    /// Returns the raw bytes without a size check, unlike the word-returning accessors.
    /// </summary>
    public static byte[] ReadPropertyObjectType(IDeviceManagement _devMgmnt, byte _bObjectIndex)
    {
      if (_devMgmnt == null) { throw new ArgumentNullException($"Argument is not valid. ['{nameof(_devMgmnt)}' must not be 'null']"); }

      byte bPropertyId = ConstsIntObj.bPID_OBJECT_TYPE;
      var ePropertyType = PropType.PDT_UNSIGNED_INT;
      ushort wstartElement = 1;
      ushort wCount = 1;
      byte[] baPropertyData = ReadProperty(_devMgmnt, _bObjectIndex, bPropertyId, ePropertyType, wstartElement, wCount);
      return baPropertyData;
    }

    public static string ReadPropertyObjectName(IDeviceManagement _devMgmnt, byte _bObjectIndex)
    {
      if (_devMgmnt == null) { throw new ArgumentNullException($"Argument is not valid. ['{nameof(_devMgmnt)}' must not be 'null']"); }

      byte bPropertyId = ConstsIntObj.bPID_OBJECT_NAME;
      var ePropertyType = PropType.PDT_UNSIGNED_CHAR;
      ushort wstartElement = 1;
      // The object name is read as 13 single-character elements starting at element 1.
      ushort wCount = 13;

      var baObjectName = ReadProperty(_devMgmnt, _bObjectIndex, bPropertyId, ePropertyType, wstartElement, wCount);
      // The second argument is passed as false to the ASCII conversion.
      var sObjectName = CSHelper.ConvertByteArrayWithAsciiDataToString(baObjectName, false);
      return sObjectName;
    }

    public static ushort ReadPropertyVersion(IDeviceManagement _devMgmnt, byte _bObjectIndex)
    {
      if (_devMgmnt == null) { throw new ArgumentNullException($"Argument is not valid. ['{nameof(_devMgmnt)}' must not be 'null']"); }

      byte bPropertyId = ConstsIntObj.bPID_VERSION;
      var ePropertyType = PropType.PDT_VERSION;
      ushort wstartElement = 1;
      ushort wCount = 1;
      var wVersion = ReadPropertyAsWord(_devMgmnt, _bObjectIndex, bPropertyId, ePropertyType, wstartElement, wCount);
      return wVersion;
    }

    /// <summary>
    /// Returns the raw load state byte, or Unloaded when the device returns null or an empty array.
    /// </summary>
    public static byte ReadPropertyLoadStateControl(IDeviceManagement _devMgmnt, byte _bObjectIndex)
    {
      if (_devMgmnt == null) { throw new ArgumentNullException($"Argument is not valid. ['{nameof(_devMgmnt)}' must not be 'null']"); }

      byte bPropertyId = ConstsIntObj.bPID_LOAD_STATE_CONTROL;
      var ePropertyType = PropType.PDT_CONTROL;
      ushort wstartElement = 1;
      ushort wCount = 1;
      byte bState = (byte)EnumbLoadState.Unloaded;
      byte[] baPropertyData = ReadProperty(_devMgmnt, _bObjectIndex, bPropertyId, ePropertyType, wstartElement, wCount);
      if ((baPropertyData != null) && (baPropertyData.Length >= 1))
      {
        bState = baPropertyData[0];
      }
      return bState;
    }

    /// <summary>
    /// Sends a 10-byte control value, one byte load event, one byte segment type and up to 8 bytes
    /// of extra data, and returns the device's status byte.
    /// </summary>
    public static byte WritePropertyLoadStateControl(IDeviceManagement _devMgmnt, byte _bObjectIndex, byte _bLoadEvent, byte _bAdditionalSegmentType = 0x00, byte[] _baAdditionalData = null)
    {
      if (_devMgmnt == null) { throw new ArgumentNullException($"Argument is not valid. ['{nameof(_devMgmnt)}' must not be 'null']"); }
      // More than 8 bytes of extra data throws ArgumentException before anything is sent; 8 or
      // fewer are accepted.
      if ((_baAdditionalData != null) && (_baAdditionalData.Length > ConstsIntObj.bSIZE_DRATALIX_HARDWARE_REFERENCE)) { throw new ArgumentException($"Argument is not valid. [Invalid '{nameof(_baAdditionalData)}.Length' must not be greater than '{ConstsIntObj.bSIZE_DRATALIX_HARDWARE_REFERENCE}']"); }

      byte bPropertyId = ConstsIntObj.bPID_LOAD_STATE_CONTROL;
      // The buffer is always 10 bytes and zero-filled, so shorter extra data leaves trailing
      // zeros; with 3 bytes, positions 2 to 4 are filled and 5 to 9 stay zero.
      byte[] baProperty = CSHelper.CreateAndInitByteArrayWithZero(ConstsIntObj.bSIZE_DRATALIX_HARDWARE_REFERENCE + 2);
      baProperty[0] = _bLoadEvent;
      baProperty[1] = _bAdditionalSegmentType;

      if (_baAdditionalData != null)
      {
        // ConstrainedCopy either copies all bytes or none, and the length check above keeps the
        // copy inside the buffer.
        Array.ConstrainedCopy(_baAdditionalData, 0, baProperty, 2, _baAdditionalData.Length);
      }

      // The load state control property ID is the same one read by ReadPropertyLoadStateControl.
      return _devMgmnt.WriteControlProperty(_bObjectIndex, bPropertyId, baProperty);
    }

    public static byte[] ReadPropertyTableReference(IDeviceManagement _devMgmnt, byte _bObjectIndex)
    {
      if (_devMgmnt == null) { throw new ArgumentNullException($"Argument is not valid. ['{nameof(_devMgmnt)}' must not be 'null']"); }

      byte bPropertyId = ConstsIntObj.bPID_TABLE_REFERENCE;
      var ePropertyType = PropType.PDT_UNSIGNED_LONG;
      ushort wstartElement = 1;
      ushort wCount = 1;
      byte[] baPropertyData = ReadProperty(_devMgmnt, _bObjectIndex, bPropertyId, ePropertyType, wstartElement, wCount);
      return baPropertyData;
    }

    /// <summary>Reads the McbTable property from the device.</summary>
    public static byte[] ReadPropertyMcbTable(IDeviceManagement _devMgmnt, byte _bObjectIndex)
    {
      if (_devMgmnt == null) { throw new ArgumentNullException($"Argument is not valid. ['{nameof(_devMgmnt)}' must not be 'null']"); }

      byte bPropertyId = ConstsIntObj.bPID_MCB_TABLE;
      var ePropertyType = PropType.PDT_GENERIC_08;
      ushort wstartElement = 1;
      ushort wCount = 1;
      byte[] baPropertyData = ReadProperty(_devMgmnt, _bObjectIndex, bPropertyId, ePropertyType, wstartElement, wCount);
      return baPropertyData;
    }

    /// <summary>
    /// The command bytes are passed unchanged as the function property's input, with no length
    /// check.
    /// </summary>
    public static byte WritePropertyUpdateControl(IDeviceManagement _devMgmnt, byte _bObjectIndex, byte[] _baCommand)
    {
      if (_devMgmnt == null) { throw new ArgumentNullException($"Argument is not valid. ['{nameof(_devMgmnt)}' must not be 'null']"); }

      byte bPropertyId = ConstsIntObj.bPID_UPDATE_CONTROL;
      // A 10-byte output buffer is passed by ref, but its contents are not returned; only the
      // status byte reaches the caller.
      var baOutData = new byte[10];
      return _devMgmnt.InvokeFunctionProperty(_bObjectIndex, bPropertyId, _baCommand, ref baOutData);
    }

    /// <summary>
    /// The start element comes from the caller, so this reads any single entry of the list, element
    /// 0 included, and throws unless the answer is two bytes.
    /// </summary>
    public static ushort ReadPropertyIoList_Element(IDeviceManagement _devMgmnt, byte _bObjectIndex, ushort _wStartElement)
    {
      if (_devMgmnt == null) { throw new ArgumentNullException($"Argument is not valid. ['{nameof(_devMgmnt)}' must not be 'null']"); }

      byte bPropertyId = ConstsIntObj.bPID_IO_LIST;
      var ePropertyType = PropType.PDT_UNSIGNED_INT;
      ushort wCount = 1;
      var wInterfaceObjectType = ReadPropertyAsWord(_devMgmnt, _bObjectIndex, bPropertyId, ePropertyType, _wStartElement, wCount);
      return wInterfaceObjectType;
    }

    /// <summary>
    /// Like the schema version read, this throws InvalidDataException on a response that is not two
    /// bytes long.
    /// </summary>
    public static ushort ReadPropertyManufacturerId(IDeviceManagement _devMgmnt, byte _bObjectIndex)
    {
      if (_devMgmnt == null) { throw new ArgumentNullException($"Argument is not valid. ['{nameof(_devMgmnt)}' must not be 'null']"); }

      byte bPropertyId = ConstsIntObj.bPID_MANUFACTURER_ID;
      var ePropertyType = PropType.PDT_UNSIGNED_INT;
      ushort wstartElement = 1;
      ushort wCount = 1;
      var wManufacturerId = ReadPropertyAsWord(_devMgmnt, _bObjectIndex, bPropertyId, ePropertyType, wstartElement, wCount);
      return wManufacturerId;
    }

    public static byte[] ReadPropertyProgramVersion(IDeviceManagement _devMgmnt, byte _bObjectIndex)
    {
      if (_devMgmnt == null) { throw new ArgumentNullException($"Argument is not valid. ['{nameof(_devMgmnt)}' must not be 'null']"); }

      byte bPropertyId = ConstsIntObj.bPID_PROGRAM_VERSION;
      var ePropertyType = PropType.PDT_GENERIC_05;
      ushort wstartElement = 1;
      ushort wCount = 1;
      byte[] baProgramVersion = ReadProperty(_devMgmnt, _bObjectIndex, bPropertyId, ePropertyType, wstartElement, wCount);
      return baProgramVersion;
    }

    public static byte[] ReadPropertyHardwareType(IDeviceManagement _devMgmnt, byte _bObjectIndex)
    {
      if (_devMgmnt == null) { throw new ArgumentNullException($"Argument is not valid. ['{nameof(_devMgmnt)}' must not be 'null']"); }

      byte bPropertyId = ConstsIntObj.bPID_HARDWARE_TYPE;
      var ePropertyType = PropType.PDT_GENERIC_06;
      ushort wstartElement = 1;
      ushort wCount = 1;
      byte[] baPropertyData = ReadProperty(_devMgmnt, _bObjectIndex, bPropertyId, ePropertyType, wstartElement, wCount);
      return baPropertyData;
    }

    public static byte[] ReadPropertySerialNumber(IDeviceManagement _devMgmnt, byte _bObjectIndex)
    {
      if (_devMgmnt == null) { throw new ArgumentNullException($"Argument is not valid. ['{nameof(_devMgmnt)}' must not be 'null']"); }

      byte bPropertyId = ConstsIntObj.bPID_SERIAL_NUMBER;
      var ePropertyType = PropType.PDT_GENERIC_06;
      ushort wstartElement = 1;
      ushort wCount = 1;
      byte[] baPropertyData = ReadProperty(_devMgmnt, _bObjectIndex, bPropertyId, ePropertyType, wstartElement, wCount);
      return baPropertyData;
    }

    public static byte[] ReadPropertySwVersion(IDeviceManagement _devMgmnt, byte _bObjectIndex)
    {
      if (_devMgmnt == null) { throw new ArgumentNullException($"Argument is not valid. ['{nameof(_devMgmnt)}' must not be 'null']"); }

      byte bPropertyId = ConstsIntObj.bPID_SW_VERSION;
      var ePropertyType = PropType.PDT_GENERIC_10;
      ushort wstartElement = 1;
      ushort wCount = 1;
      byte[] baPropertyData = ReadProperty(_devMgmnt, _bObjectIndex, bPropertyId, ePropertyType, wstartElement, wCount);
      return baPropertyData;
    }

    public static ushort ReadPropertySchemaVersion(IDeviceManagement _devMgmnt, byte _bObjectIndex)
    {
      if (_devMgmnt == null) { throw new ArgumentNullException($"Argument is not valid. ['{nameof(_devMgmnt)}' must not be 'null']"); }

      byte bPropertyId = ConstsIntObj.bPID_SCHEMA_VERSION;
      var ePropertyType = PropType.PDT_UNSIGNED_INT;
      ushort wstartElement = 1;
      ushort wCount = 1;
      var wSchemaVersion = ReadPropertyAsWord(_devMgmnt, _bObjectIndex, bPropertyId, ePropertyType, wstartElement, wCount);
      return wSchemaVersion;
    }

    /// <summary>
    /// Unlike the other reads, this one never throws on a failed device read; it returns 8 zero
    /// bytes instead.
    /// </summary>
    public static byte[] ReadPropertyHardwareReference(IDeviceManagement _devMgmnt, byte _bObjectIndex)
    {
      if (_devMgmnt == null) { throw new ArgumentNullException($"Argument is not valid. ['{nameof(_devMgmnt)}' must not be 'null']"); }

      byte bPropertyId = ConstsIntObj.bPID_DRATALIX_HARDWARE_REFERENCE;
      var ePropertyType = PropType.PDT_GENERIC_08;
      ushort wstartElement = 1;
      ushort wCount = 1;
      // Pre-filled so a failed read still yields a valid 8-byte array, from which the device
      // object's hardware version comes out as 0.
      byte[] baPropertyData = CSHelper.CreateAndInitByteArrayWithZero(ConstsIntObj.bSIZE_DRATALIX_HARDWARE_REFERENCE);
      // Any exception from the read is swallowed, so callers cannot tell a failed read from a
      // reference that really is all zeros.
      try
      {
        baPropertyData = ReadProperty(_devMgmnt, _bObjectIndex, bPropertyId, ePropertyType, wstartElement, wCount);
      }
      catch (Exception)
      {
        // Do nothing.
      }
      return baPropertyData;
    }

  }
}
