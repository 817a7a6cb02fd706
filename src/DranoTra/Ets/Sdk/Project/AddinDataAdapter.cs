/*
 * Wraps one SDK add-in data record behind IAddinData and forwards every read and write straight to
 * it, so the adapter keeps no state of its own. AddinDataCollectionAdapter creates one of these
 * for each lookup, Add and enumerated element. Its Delete casts back to this class to reach
 * RawObject.
 */
namespace DranoTra.Ets.Sdk.Project
{
    using global::Knx.Ets.Sdk.Project;
    using global::System.ComponentModel;

    public class AddinDataAdapter : ProjectRelatedObjectAdapter, IAddinData
    {
        /// <summary>
        /// Set once in the constructor and also handed to the base constructor, so both refer to
        /// the same SDK record.
        /// </summary>
        private global::Knx.Ets.Sdk.Project.AddinData m_addinData;
        
        public AddinDataAdapter(global::Knx.Ets.Sdk.Project.AddinData _addinData) : base(_addinData)
        {
            this.m_addinData = _addinData;
        }

        public global::Knx.Ets.Sdk.Project.AddinData RawObject
        {
            get
            {
                return this.m_addinData;
            }
        }

        public string AddinId
        {
            get
            {
                return this.m_addinData.AddinId;
            }
        }

        public string Name
        {
            get
            {
                return this.m_addinData.Name;
            }
            set
            {
                this.m_addinData.Name = value;
            }
        }

        public byte[] Data
        {
            get
            {
                return this.m_addinData.Data;
            }
            set
            {
                this.m_addinData.Data = value;
            }
        }
    }
}
