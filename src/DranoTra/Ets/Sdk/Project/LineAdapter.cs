/*
 * Presents an SDK project line through ILine, forwarding reads and writes of its name, address,
 * domain address and other fields to the wrapped line. Devices, parent area and medium type come
 * back as new adapters on every read. RawObject is what the collection adapters and
 * NetworkManagementAdapter unwrap, after casting ILine to LineAdapter.
 */
using DranoTra.Ets.Sdk.MasterData;
using Knx.Ets.Sdk.Project;
using System;
namespace DranoTra.Ets.Sdk.Project
{
    public class LineAdapter : ProjectRelatedObjectWithPuidAdapter, ILine
    {
        private Line m_line;
        /// <summary>
        /// The same SDK line goes to the base adapter and is also kept here, typed as Line, for the
        /// forwarding members.
        /// </summary>
        public LineAdapter(global::Knx.Ets.Sdk.Project.Line _line) : base(_line) { m_line = _line; }
        public global::Knx.Ets.Sdk.Project.Line RawObject { get { return m_line; } }
        public static int MaxNameLength { get { return global::Knx.Ets.Sdk.Project.Line.MaxNameLength; } }
        public IRefDeviceCollection Devices { get { return new RefDeviceCollectionAdapter(m_line.Devices); } }
        /// <summary>
        /// Parent and Area each wrap an area in a new AreaAdapter per read, reading the SDK members
        /// of the same names.
        /// </summary>
        public IArea Parent { get { return new AreaAdapter(m_line.Parent); } }
        public IMediumType MediumType { get { return new MediumTypeAdapter(m_line.MediumType); } }
        public ushort MulticastTtl { get { return m_line.MulticastTtl; } set { m_line.MulticastTtl = value; } }
        [Obsolete] public bool DomainAddressIsChecked { get { return m_line.DomainAddressIsChecked; } set { m_line.DomainAddressIsChecked = value; } }
        public ulong DomainAddress { get { return m_line.DomainAddress; } set { m_line.DomainAddress = value; } }
        public string Name { get { return m_line.Name; } set { m_line.Name = value; } }
        public string Comment { get { return m_line.Comment; } set { m_line.Comment = value; } }
        public IArea Area { get { return new AreaAdapter(m_line.Area); } }
        public string AddressString { get { return m_line.AddressString; } }
        public ushort Address { get { return m_line.Address; } set { m_line.Address = value; } }
        public string Description { get { return m_line.Description; } set { m_line.Description = value; } }
        /// <summary>
        /// The text comes from the wrapped line, so an adapter prints the same as the SDK object.
        /// </summary>
        public override string ToString()
        {
            return m_line.ToString();
        }
    }
}
