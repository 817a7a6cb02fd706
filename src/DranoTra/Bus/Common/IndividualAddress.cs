namespace DranoTra.Bus.Common
{
    /// <summary>
    /// Represents the standard individual address datatype.
    /// </summary>
    public struct IndividualAddress
    {
        /// <summary>
        /// Stores the individual address.
        /// </summary>
        private ushort? value;

        /// <summary>
        /// Initializes a new instance of the <see cref="IndividualAddress"/> type.
        /// </summary>
        /// <param name="value">The value of the individual address.</param>
        private IndividualAddress(ushort? value)
        {
            // The constructor is private, so instances come only from the implicit conversion or
            // default(IndividualAddress).
            this.value = value;
        }

        /// <summary>
        /// Conversion operator allowing implicit conversion of a <see cref="IndividualAddress"/> value to a <see cref="ushort"/> value.
        /// </summary>
        /// <param name="individualAddress">The value that should be converted.</param>
        /// <returns>A <see cref="ushort"/> with the numeric value of the <see cref="IndividualAddress"/>.</returns>
        public static implicit operator ushort?(IndividualAddress individualAddress)
        {
            // default(IndividualAddress) converts to null, because the field starts unset.
            return individualAddress.value;
        }

        /// <summary>
        /// Conversion operator allowing implicit conversion of an individual address value to a <see cref="IndividualAddress"/> value.
        /// </summary>
        /// <param name="value">The value that should be converted.</param>
        /// <returns>An <see cref="IndividualAddress"/> with the specified <paramref name="value"/>.</returns>
        public static implicit operator IndividualAddress(ushort? value)
        {
            // Null converts to an address holding no value, so a null is kept through a round trip
            // rather than becoming zero.
            return new IndividualAddress(value);
        }
    }
}
