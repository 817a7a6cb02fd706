/*
 * Holds an optional numeric individual address that is given at construction.
 */
namespace DranoTra.Ets.Common.Types
{
    class IndividualAddressValue
    {
        private ushort? m_individualAddress;

        public IndividualAddressValue(ushort? individualAddress)
        {
            m_individualAddress = individualAddress;
        }
    }
}
