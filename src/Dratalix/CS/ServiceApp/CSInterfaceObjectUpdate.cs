using DranoTra.Ets.Sdk.Project;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// The class implements the interface 'IInterfaceObjectUpdate'. The interface defines an interface object with
    /// individual update capability.
    /// </summary>
    public class CSInterfaceObjectUpdate : CSInterfaceObject, IInterfaceObjectUpdate
    {
        #region Constants
        public const EnumUpdateFileUsage eDEFAULT_USAGE = EnumUpdateFileUsage.Unknown;
        #endregion

        #region Fields
        private EnumUpdateFileUsage m_eUsage;
        #endregion

        #region Properties
        /// <see cref="IInterfaceObjectUpdate.IsFirmwareLoaded"/>
        public bool IsFirmwareLoaded
        {
            // Only Loaded counts as loaded; any other load state reads as false.
            get { return (this.LoadState == EnumbLoadState.Loaded) ? true : false; }
        }

        /// <see cref="IInterfaceObjectUpdate.Usage"/>
        public EnumUpdateFileUsage Usage
        {
            // Read-only: usage is fixed at construction, unlike the inherited properties which
            // stay settable.
            get { return m_eUsage; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Same 0xFF placeholder index as the base default constructor, with Unknown usage.
        /// </summary>
        public CSInterfaceObjectUpdate()
            : this(ConstsIntObj.bINTERFACE_OBJECT_INDEX_INVALID)
        {
        }

        /// <summary>
        /// Creates a new instance of the class <see cref="CSInterfaceObjectUpdate"/>.
        /// </summary>
        /// <param name="_bObjectIndex">
        /// The interface object index
        /// </param>
        public CSInterfaceObjectUpdate(byte _bObjectIndex)
            : this(_bObjectIndex, eDEFAULT_USAGE)
        {
        }

        /// <summary>
        /// Creates a new instance of the class <see cref="CSInterfaceObjectUpdate"/>.
        /// </summary>
        /// <param name="_bObjectIndex">
        /// The interface object index
        /// </param>
        /// <param name="_eUsage">
        /// The usage of the update file for this interface object
        /// </param>
        public CSInterfaceObjectUpdate(byte _bObjectIndex, EnumUpdateFileUsage _eUsage)
            : this(_bObjectIndex, eDEFAULT_LOAD_STATE, wVERSION_INVALID, _eUsage)
        {
        }

        /// <summary>
        /// Creates a new instance of the class <see cref="CSInterfaceObjectUpdate"/>.
        /// </summary>
        /// <param name="_bObjectIndex">
        /// The interface object index
        /// </param>
        /// <param name="_eLoadState">
        /// The load state
        /// </param>
        /// <param name="_wVersion">
        /// The interface object version
        /// </param>
        /// <param name="_eUsage">
        /// The usage of the update file for this interface object
        /// </param>
        public CSInterfaceObjectUpdate(byte _bObjectIndex, EnumbLoadState _eLoadState, ushort _wVersion, EnumUpdateFileUsage _eUsage)
            : base(_bObjectIndex, sDEFAULT_NAME, _eLoadState, _wVersion)
        {
            m_eUsage = _eUsage;
        }
        #endregion
    }
}
