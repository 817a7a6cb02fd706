namespace DranoTra.Ets.Sdk.Project
{
    using System;
    using DranoTra.Ets.Sdk.MasterData;

    /// <summary>
    /// Line of an area with the devices on it. Address 0 has no tree node of its own.
    /// </summary>
    public interface ILine : IProjectRelatedObjectWithPuid
    {
        IRefDeviceCollection Devices { get; }

        IArea Parent { get; }

        IMediumType MediumType { get; }

        ushort MulticastTtl { get; set; }

        [Obsolete]
        bool DomainAddressIsChecked { get; set; }

        ulong DomainAddress { get; set; }

        string Name { get; set; }

        string Comment { get; set; }

        IArea Area { get; }

        string AddressString { get; }

        ushort Address { get; set; }

        string Description { get; set; }
    }
}
