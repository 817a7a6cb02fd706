namespace Dratalix.CS.ServiceApp.Helper
{
    #region USING_DIRECTIVES

    using System;

    using DranoTra.Ets.Sdk.Project;

    #endregion //USING_DIRECTIVES

    /// <summary>
    /// Helper class that wraps IBuildingPart object
    /// </summary>
    public class ComparableBuildingPart : IComparable
    {
        #region VARIABLES

        private IBuildingPart m_BuildingPart;

        #endregion //VARIABLES


        #region CTORS

        public ComparableBuildingPart(IBuildingPart _buildingPart)
        {
            m_BuildingPart = _buildingPart;
        }

        #endregion //CTORS


        #region FUNCTIONS

        /// <summary>
        /// Sorts building parts by name, equal names by type. A null argument sorts after this
        /// building part, and a different type throws; 0 when either building part is null.
        /// </summary>
        public int CompareTo(Object _obj)
        {
            if (_obj == null)
            {
                return -1;
            }
            ComparableBuildingPart compBuildingPart = _obj as ComparableBuildingPart;
            if (compBuildingPart == null)
            {
                throw new ArgumentException("Object is not a ComparableBuildingPart", "_obj");
            }

            int iRetVal = 0;
            if (this.m_BuildingPart != null && compBuildingPart.m_BuildingPart != null)
            {
                iRetVal = string.Compare(this.m_BuildingPart.Name, compBuildingPart.m_BuildingPart.Name, StringComparison.CurrentCulture);
                if (iRetVal == 0)
                {
                    iRetVal = this.m_BuildingPart.Type.CompareTo(compBuildingPart.m_BuildingPart.Type);
                }
            }
            return iRetVal;
        }

        #endregion //FUNCTIONS
    }
}
