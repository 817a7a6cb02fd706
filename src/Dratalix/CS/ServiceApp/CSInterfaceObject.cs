using System;
using DranoTra.Ets.Sdk.Project;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// The class implements the interface 'IInterfaceObject'. The interface defines an interface object without
    /// individual update capability. It describes the minimum properties of an interface object:
    ///  - ObjectIndex
    ///  - ObjectName
    ///  - LoadState
    /// </summary>
    public class CSInterfaceObject : IInterfaceObject
    {
        #region Constants
        /// <summary>
        /// A null default means an object built without a name reports ObjectName as null, not an
        /// empty string.
        /// </summary>
        public const string sDEFAULT_NAME = null;
        public const EnumbLoadState eDEFAULT_LOAD_STATE = EnumbLoadState.Unloaded;
        /// <summary>
        /// 0xFFFF marks "no version known"; constructors that take no version store it, and
        /// IsValidVersion treats it as the only invalid value.
        /// </summary>
        public const ushort wVERSION_INVALID = 0xFFFF;
        #endregion

        #region Fields
        private byte m_bObjectIndex;
        private string m_sObjectName;
        private EnumbLoadState m_eLoadState;
        private ushort m_wVersion;
        #endregion

        #region Properties
        /// <see cref="IInterfaceObject.ObjectIndex"/>
        public byte ObjectIndex
        {
            get { return m_bObjectIndex; }
            set { m_bObjectIndex = value; }
        }

        /// <see cref="IInterfaceObject.ObjectName"/>
        public string ObjectName
        {
            get { return m_sObjectName; }
            set { m_sObjectName = value; }
        }

        /// <see cref="IInterfaceObject.LoadState"/>
        public EnumbLoadState LoadState
        {
            get { return m_eLoadState; }
            set { m_eLoadState = value; }
        }

        /// <summary>
        /// Not part of the minimum property set listed above; holds wVERSION_INVALID until a real
        /// version is assigned.
        /// </summary>
        public ushort Version
        {
            get { return m_wVersion; }
            set { m_wVersion = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public CSInterfaceObject()
            : this(ConstsIntObj.bINTERFACE_OBJECT_INDEX_INVALID)
        {
        }

        /// <summary>
        /// Creates a new instance of the class <see cref="CSInterfaceObject"/>.
        /// </summary>
        /// <param name="_bObjectIndex">
        /// The interface object index
        /// </param>
        public CSInterfaceObject(byte _bObjectIndex)
            : this(_bObjectIndex, sDEFAULT_NAME, eDEFAULT_LOAD_STATE, wVERSION_INVALID)
        {
        }

        /// <summary>
        /// Creates a new instance of the class <see cref="CSInterfaceObject"/>.
        /// </summary>
        /// <param name="_bObjectIndex">
        /// The interface object index
        /// </param>
        /// <param name="_sObjectName">
        /// The interface object name
        /// </param>
        /// <param name="_eLoadState">
        /// The load state
        /// </param>
        /// <param name="_wVersion">
        /// The interface object version
        /// </param>
        public CSInterfaceObject(byte _bObjectIndex, string _sObjectName, EnumbLoadState _eLoadState, ushort _wVersion)
        {
            m_bObjectIndex = _bObjectIndex;
            m_sObjectName = _sObjectName;
            m_eLoadState = _eLoadState;
            m_wVersion = _wVersion;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Every value except 0xFFFF counts as valid, including 0.
        /// </summary>
        public static bool IsValidVersion(ushort _wVersion)
        {
            return (_wVersion == wVERSION_INVALID) ? false : true;
        }
        #endregion
    }
}
