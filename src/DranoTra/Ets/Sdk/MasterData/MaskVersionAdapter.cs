/*
 * Exposes an SDK mask version through IMaskVersion. Each property getter reads the wrapped object
 * at call time instead of caching, so values follow the wrapped object's current state.
 */
using Knx.Ets.Sdk.MasterData;
using System.ComponentModel;

namespace DranoTra.Ets.Sdk.MasterData
{
    public class MaskVersionAdapter : IMaskVersion
    {
        #region Constructors/Destructor
        private MaskVersion m_maskVersion;
        public MaskVersionAdapter(MaskVersion _maskVersion) : base() { m_maskVersion = _maskVersion; }
        #endregion

        #region public
        public MaskVersion RawObject { get { return m_maskVersion; } }
        public event PropertyChangedEventHandler PropertyChanged;
        public byte[] MgmtDescriptor01 { get { return m_maskVersion.MgmtDescriptor01; } }
        public string Name { get { return m_maskVersion.Name; } }
        public ushort Version { get { return m_maskVersion.Version; } }
        public string Id { get { return m_maskVersion.Id; } }
        /// <summary>
        /// Each read builds a new RootAdapter, so two reads return separate wrapper objects around
        /// the same root.
        /// </summary>
        public IRoot Root { get { return new RootAdapter(m_maskVersion.Root); } }
        #endregion
    }
}
