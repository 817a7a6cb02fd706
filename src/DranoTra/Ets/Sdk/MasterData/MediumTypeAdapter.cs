/*
 * Presents an SDK medium type through IMediumType, and each getter reads the wrapped object at
 * call time. RawObject returns that object for code that must pass it back into SDK calls, as
 * LineCollectionAdapter does when it unwraps a medium type to add lines.
 */
using Knx.Ets.Sdk.MasterData;
using System.ComponentModel;

namespace DranoTra.Ets.Sdk.MasterData
{
    public class MediumTypeAdapter : IMediumType
    {
        #region Constructors/Destructor
        private MediumType m_mediumType;
        public MediumTypeAdapter(MediumType _mediumType) : base() { m_mediumType = _mediumType; }
        #endregion

        #region public
        public MediumType RawObject { get { return m_mediumType; } }
        public event PropertyChangedEventHandler PropertyChanged;
        public short DomainAddressLength { get { return m_mediumType.DomainAddressLength; } }
        public string Name { get { return m_mediumType.Name; } }
        public uint Number { get { return m_mediumType.Number; } }
        public bool SupportsDomainAddress { get { return m_mediumType.SupportsDomainAddress; } }
        public string Text { get { return m_mediumType.Text; } }
        public string Id { get { return m_mediumType.Id; } }
        /// <summary>
        /// A new RootAdapter is created on each read, so wrappers from separate reads are not
        /// reference-equal.
        /// </summary>
        public IRoot Root { get { return new RootAdapter(m_mediumType.Root); } }
        #endregion
    }
}
