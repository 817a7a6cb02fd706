using Dratalix.CS.Base.Pattern;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// Class <c>CSSynchronizerForConfigParameters</c> is a synchronizer for config
    /// parameters. [SINGLETON]
    /// </summary>
    public class CSSynchronizerForConfigParameters : ISynchronizerForConfigParameters
    {
        #region static members

        /// <summary>
        /// <c>uniqueInstance</c> stores the unique instance of the CSSynchronizer.
        /// </summary>
        private static readonly ISynchronizerForConfigParameters m_instance;
        #endregion

        /// <summary>
        /// <c>m_etsInfo</c> is a copy of the ETS info.
        /// </summary>
        private IEtsInfo m_etsInfo;
        #region properties
        /// <summary>
        /// Creation / retretrieving of the unique instance of the CSSynchronizer [static]
        /// </summary>
        public static ISynchronizerForConfigParameters Instance { get { return m_instance; } }

        /// <summary>
        /// Returns true, if the initialize method has been called [ETS info]
        /// </summary>
        public bool IsInitialized { get { return (m_etsInfo != null); } }
        #endregion

        /// <summary>
        /// Creates the unique instance of the CSSynchronizer. [static]
        /// </summary>
        static CSSynchronizerForConfigParameters()
        {
            // The static constructor creates the single instance once per AppDomain before first
            // use, so the runtime provides thread safety.
            m_instance = new CSSynchronizerForConfigParameters();
        }

        #region constructors/destructors
        /// <summary>
        /// Private singelton ctor (*uniqueInstance will be created)
        /// </summary>
        private CSSynchronizerForConfigParameters()
        {
            // Initialize with default values
            m_etsInfo = null;
        }
        #endregion

        #region methods
        /// <summary>
        /// Initializes the unique instance of the CSSynchronizer. [static]
        /// </summary>
        /// <param name="_etsInfo">Stores the EtsInfo.</param>
        public void Init(IEtsInfo _etsInfo)
        {
            // Rejecting null here keeps IsInitialized false on bad input.
            if (_etsInfo == null)
            {
                // The formatted text is passed as the parameter name, not as the exception
                // message.
                throw new System.ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_etsInfo"));
            }

            // Calling this again replaces the earlier EtsInfo; nothing prevents re-initialization.
            m_etsInfo = _etsInfo;
        }

        /// <summary>
        /// Initializes the unique instance of the CSSynchronizer and calls Synchronize. [static]
        /// </summary>
        /// <param name="_etsInfo">Stores the EtsInfo.</param>
        /// <param name="_configParameters">Stores a copy of the CSConfigParameters.</param>
        public void InitAndSynchronize(IEtsInfo _etsInfo, IConfigParameters _configParameters)
        {
            // Both arguments are checked before any state changes, so a failed call leaves the
            // instance untouched.
            if (_etsInfo == null)
            {
                throw new System.ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_etsInfo"));
            }

            if (_configParameters == null)
            {
                throw new System.ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_configParameters"));
            }

            // Must be assigned before Synchronize, because that method requires an initialized
            // EtsInfo.
            m_etsInfo = _etsInfo;

            // Both arguments were checked above, so this call cannot throw for null.
            Synchronize(_configParameters);
        }

        /// <summary>
        /// Synchronizes the status of the config parameters.
        /// </summary>
        /// <param name="_configParameters">Stores a copy of the CSConfigParameters.</param>
        public void Synchronize(IConfigParameters _configParameters)
        {
            // Null is rejected so that EtsInfo never receives null parameters through this path.
            if (_configParameters == null)
            {
                throw new System.ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", "_configParameters"));
            }

            // Init or InitAndSynchronize must run first; otherwise this throws
            // InvalidOperationException.
            if (m_etsInfo == null)
            {
                throw new System.InvalidOperationException(string.Format("Incorrect function call. ['{0}' is 'null', but it must be initialized before]", "m_etsInfo"));
            }


            // Only the reference is stored; later changes to the caller's object show through
            // EtsInfo.
            m_etsInfo.ConfigParameters = _configParameters;
        }
        #endregion
    }
}
