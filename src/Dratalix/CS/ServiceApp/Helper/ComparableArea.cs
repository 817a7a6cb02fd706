namespace Dratalix.CS.ServiceApp.Helper
{
    #region USING_DIRECTIVES

    using System;

    using DranoTra.Ets.Sdk.Project;

    #endregion //USING_DIRECTIVES

    /// <summary>
    /// Helper class that wraps IArea object
    /// </summary>
    public class ComparableArea : IComparable
    {
        #region VARIABLES

        private IArea m_Area;

        #endregion //VARIABLES


        #region CTORS

        public ComparableArea(IArea _area)
        {
            m_Area = _area;
        }

        #endregion //CTORS


        #region FUNCTIONS

        /// <summary>
        /// Sorts areas by address. A null argument sorts after this area, and a different type
        /// throws; 0 when either area is null.
        /// </summary>
        public int CompareTo(Object _obj)
        {
            if (_obj == null)
            {
                return -1;
            }
            ComparableArea compArea = _obj as ComparableArea;
            if (compArea == null)
            {
                throw new ArgumentException("Object is not a ComparableArea", "_obj");
            }

            int iRetVal = 0;
            if (this.m_Area != null && compArea.m_Area != null)
            {
                iRetVal = this.m_Area.Address.CompareTo(compArea.m_Area.Address);
            }
            return iRetVal;
        }

        #endregion //FUNCTIONS
    }
}
