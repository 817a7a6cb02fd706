namespace DranoTra.Ets.Sdk.MasterData
{
    /// <summary>
    /// Medium of a line (Number: TP 0, PL 1, RF 2, IP 5).
    /// </summary>
    public interface IMediumType : IDomObject
    {
        short DomainAddressLength { get; }

        string Name { get; }

        uint Number { get; }

        bool SupportsDomainAddress { get; }

        string Text { get; }
    }
}
