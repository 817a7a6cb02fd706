using Knx.Ets.Common.Types.Enumerations;
using System;
using System.ComponentModel;

namespace DranoTra.Ets.Common.Types
{
    /// <summary>
    /// Converter for <see cref="AccessType"/> to allow its use within the property grid.
    /// </summary>
    class AccessTypeConverter : TypeConverter
    {
        /// <summary>
        /// The converter adds no behaviour of its own yet and relies entirely on TypeConverter
        /// defaults.
        /// </summary>
        public AccessTypeConverter()
            : base()
        {
        }
    }
}
