// Stands in for the host tool's SDK (Knx.Ets.Sdk); not the host's code.
namespace Knx.Ets.Sdk.MasterData
{
    /// <summary>
    /// A bus medium of the master data (number: TP 0, PL 1, RF 2, IP 5).
    /// </summary>
    public class MediumType : DomObject
    {
        internal MediumType(Root _root, uint _dwNumber)
            : base(_root)
        {
            Number = _dwNumber;
        }

        public uint Number { get; }
        public string Name { get; }
        public string Text { get; }
        public short DomainAddressLength { get; }
        public bool SupportsDomainAddress { get { return DomainAddressLength > 0; } }
    }
}
