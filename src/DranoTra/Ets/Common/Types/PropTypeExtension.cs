using System;
using Knx.Ets.Common.Types.Enumerations;

namespace DranoTra.Ets.Common.Types
{
    /// <summary>
    /// Every method here forwards to the host's PropTypeExtension, so byte counts always match what
    /// the host computes.
    /// </summary>
    public static class PropTypeExtension
    {
        /// <summary>
        /// Gibt die Anzahl der zu verarbeitenden Bytes zurück.
        /// </summary>
        /// <param name="propertyType">Enum</param>
        /// <param name="forWriteAccess">Metainformation darüber, ob es sich um einen Lese- oder Schreibzugriff handelt.</param>
        /// <returns>Anzahl der Bytes.</returns>
        public static byte GetByteCount(this PropType propertyType, bool forWriteAccess)
        {
            // Read and write access can give different counts for the same type, so the flag must
            // match the actual access.
            return global::Knx.Ets.Common.Types.PropTypeExtension.GetByteCount(propertyType, forWriteAccess);
        }

        /// <summary>
        /// Gibt die Anzahl der Bytes einer Property im dem Lesemodus zurück.
        /// </summary>
        /// <param name="propertyType">Enum</param>
        /// <returns>Anzahl der Bytes.</returns>
        public static byte GetByteCountForReadAccess(this PropType propertyType)
        {
            return global::Knx.Ets.Common.Types.PropTypeExtension.GetByteCountForReadAccess(propertyType);
        }

        /// <summary>
        /// Gibt die Anzahl der Bytes einer Property im dem Schreibmodus zurück.
        /// </summary>
        /// <param name="propertyType">Enum</param>
        /// <returns>Anzahl der Bytes.</returns>
        public static byte GetByteCountForWriteAccess(this PropType propertyType)
        {
            return global::Knx.Ets.Common.Types.PropTypeExtension.GetByteCountForWriteAccess(propertyType);
        }

        /// <summary>
        /// Call this before the GetByteCount methods when a type may have no fixed size.
        /// </summary>
        public static bool HasByteCount(this PropType propertyType)
        {
            return global::Knx.Ets.Common.Types.PropTypeExtension.HasByteCount(propertyType);
        }
    }
}
