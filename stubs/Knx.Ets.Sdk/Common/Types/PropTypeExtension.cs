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
        /// Bytes per element; PDT_CONTROL reads 1 byte and writes 10.
        /// </summary>
        public static byte GetByteCount(PropType propertyType, bool forWriteAccess)
        {
            switch (propertyType)
            {
                case PropType.PDT_CONTROL: return (byte)(forWriteAccess ? 10 : 1);
                case PropType.PDT_UNSIGNED_CHAR: return 1;
                case PropType.PDT_UNSIGNED_INT:
                case PropType.PDT_VERSION: return 2;
                case PropType.PDT_UNSIGNED_LONG: return 4;
                case PropType.PDT_GENERIC_05: return 5;
                case PropType.PDT_GENERIC_06: return 6;
                case PropType.PDT_GENERIC_08: return 8;
                case PropType.PDT_GENERIC_10: return 10;
                default: throw new ArgumentException(string.Format("Property type {0} has no fixed byte count.", propertyType), nameof(propertyType));
            }
        }

        public static byte GetByteCountForReadAccess(PropType propertyType) { return GetByteCount(propertyType, false); }
        public static byte GetByteCountForWriteAccess(PropType propertyType) { return GetByteCount(propertyType, true); }
        public static bool HasByteCount(PropType propertyType) { throw new NotSupportedException(); }
    }
}
