namespace DranoTra.Ets.Sdk.Parameter
{
    /// <summary>
    /// Enumerations of the parameter data.
    /// </summary>
    public static class Enumerations
    {
        /// <summary>
        /// How the entries of a type restriction are given.
        /// </summary>
        public enum BaseTypes
        {
            Value,
            BinaryValue
        }
    }
}
