namespace Dratalix.CS.ServiceApp.Helper
{
    #region USING_DIRECTIVES

    using Dratalix.CS.ServiceApp;

    #endregion //USING_DIRECTIVES

    /// <summary>
    /// Tag of a tree view item: the kind of element and, for device items, the device.
    /// </summary>
    public class TreeElementTag
    {
        #region VARIABLES

        private readonly EnumTreeElementType m_eTreeElementType;

        /// <summary>
        /// Null for items that are not devices.
        /// </summary>
        private readonly ICSDevice m_csDevice;

        #endregion //VARIABLES


        #region PROPERTIES

        public EnumTreeElementType TreeElementType { get { return m_eTreeElementType; } }

        public ICSDevice Device { get { return m_csDevice; } }

        #endregion //PROPERTIES


        #region CTORS

        public TreeElementTag(EnumTreeElementType _eType)
            : this(_eType, null)
        {
        }

        public TreeElementTag(EnumTreeElementType _eType, ICSDevice _csDevice)
        {
            m_eTreeElementType = _eType;
            m_csDevice = _csDevice;
        }

        #endregion //CTORS
    }
}
