// Stands in for the host tool's SDK (Knx.Ets.Common); not the host's code.
using System;
using Knx.Ets.Common.Types.Enumerations;

namespace Knx.Ets.Common.Types
{
    /// <summary>
    /// Byte counts of one element of a property data type, as they go over the bus.
    /// </summary>
    public static class PropTypeExtension
    {
        /// <summary>
        /// Bytes per element; PDT_CONTROL reads 1 byte and writes 10. Throws for types without a fixed size.
        /// </summary>
        public static byte GetByteCount(PropType propertyType, bool forWriteAccess)
        {
            int nCount = GetByteCountOrZero(propertyType, forWriteAccess);
            if (nCount == 0)
            {
                throw new ArgumentException(string.Format("Property type {0} has no fixed byte count.", propertyType), nameof(propertyType));
            }
            return (byte)nCount;
        }

        public static byte GetByteCountForReadAccess(PropType propertyType) { return GetByteCount(propertyType, false); }
        public static byte GetByteCountForWriteAccess(PropType propertyType) { return GetByteCount(propertyType, true); }

        /// <summary>
        /// False for the variable-length types.
        /// </summary>
        public static bool HasByteCount(PropType propertyType) { return GetByteCountOrZero(propertyType, false) != 0; }

        private static int GetByteCountOrZero(PropType _ePropertyType, bool _fForWriteAccess)
        {
            if ((_ePropertyType >= PropType.PDT_GENERIC_01) && (_ePropertyType <= PropType.PDT_GENERIC_20))
            {
                return _ePropertyType - PropType.PDT_GENERIC_01 + 1;
            }
            switch (_ePropertyType)
            {
                case PropType.PDT_CONTROL: return _fForWriteAccess ? 10 : 1;
                case PropType.PDT_CHAR:
                case PropType.PDT_UNSIGNED_CHAR:
                case PropType.PDT_BINARY_INFORMATION:
                case PropType.PDT_BITSET8:
                case PropType.PDT_ENUM8:
                case PropType.PDT_SCALING: return 1;
                case PropType.PDT_INT:
                case PropType.PDT_UNSIGNED_INT:
                case PropType.PDT_KNX_FLOAT:
                case PropType.PDT_VERSION:
                case PropType.PDT_BITSET16: return 2;
                case PropType.PDT_DATE:
                case PropType.PDT_TIME:
                case PropType.PDT_POLL_GROUP_SETTINGS: return 3;
                case PropType.PDT_LONG:
                case PropType.PDT_UNSIGNED_LONG:
                case PropType.PDT_FLOAT: return 4;
                case PropType.PDT_SHORT_CHAR_BLOCK: return 5;
                case PropType.PDT_ALARM_INFO: return 6;
                case PropType.PDT_DOUBLE:
                case PropType.PDT_DATE_TIME: return 8;
                case PropType.PDT_CHAR_BLOCK: return 10;
                default: return 0;
            }
        }
    }
}
