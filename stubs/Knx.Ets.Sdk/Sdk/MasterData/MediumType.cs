// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
namespace Knx.Ets.Sdk.MasterData
{
    /// <summary>
    /// A bus medium of the master data (number: TP 0, PL 1, RF 2, IP 5).
    /// </summary>
    public class MediumType : DomObject
    {
        /// <summary>
        /// Setup: the medium with this number.
        /// </summary>
        public MediumType(Root _root, uint _dwNumber, string _sName)
            : base(_root)
        {
            Number = _dwNumber;
            Name = _sName;
            Text = _sName;
            // Powerline and RF lines have a domain address (2 and 6 bytes).
            DomainAddressLength = (short)(_dwNumber == 1 ? 2 : (_dwNumber == 2 ? 6 : 0));
        }

        public uint Number { get; }
        public string Name { get; }
        public string Text { get; }
        public short DomainAddressLength { get; }
        public bool SupportsDomainAddress { get { return DomainAddressLength > 0; } }
    }
}
