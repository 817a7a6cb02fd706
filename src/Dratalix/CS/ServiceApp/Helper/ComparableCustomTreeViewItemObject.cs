namespace Dratalix.CS.ServiceApp.Helper
{
    #region USING_DIRECTIVES

    using System;
    using System.Windows.Controls;
    using System.Windows.Media;

    using Dratalix.CS.Controls;

    #endregion //USING_DIRECTIVES

    /// <summary>
    /// Tree view item header that sorts by a wrapped comparable object (area, line, building part,
    /// device), else by its node text.
    /// </summary>
    public class ComparableCustomTreeViewItemObject : CustomTreeViewItemObject, IComparableCustomTreeViewItemObject
    {
        #region VARIABLES

        private readonly IComparable m_objectToCompare;

        #endregion //VARIABLES


        #region PROPERTIES

        public IComparable ObjectToCompare { get { return m_objectToCompare; } }

        #endregion //PROPERTIES


        #region CTORS

        public ComparableCustomTreeViewItemObject(ImageSource _imgNodeImage, string _sNodeText, string _sOptionalText, Viewbox _vbOptionalViewbox, bool _fOptionalViewboxDoRotate, IComparable _objectToCompare)
            : base(_imgNodeImage, _sNodeText, _sOptionalText, _vbOptionalViewbox, _fOptionalViewboxDoRotate)
        {
            m_objectToCompare = _objectToCompare;
        }

        #endregion //CTORS


        #region FUNCTIONS

        /// <summary>
        /// Compares the wrapped objects when both are of the same type, otherwise the node texts.
        /// A null argument or another type sorts after this item.
        /// </summary>
        public int CompareTo(Object _obj)
        {
            IComparableCustomTreeViewItemObject compItem = _obj as IComparableCustomTreeViewItemObject;
            if (compItem == null)
            {
                return -1;
            }

            if (m_objectToCompare != null && compItem.ObjectToCompare != null
                && m_objectToCompare.GetType() == compItem.ObjectToCompare.GetType())
            {
                return m_objectToCompare.CompareTo(compItem.ObjectToCompare);
            }

            return string.Compare(this.NodeText, compItem.NodeText, StringComparison.CurrentCulture);
        }

        #endregion //FUNCTIONS
    }
}
