namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// Class <c>CSConfigParametersDefaults</c> models defaults of configuration parameters for all cloud services.
    /// </summary>
    public class CSConfigParametersDefaults : IConfigParametersDefaults
    {
        // Defaults
        /// <summary>
        /// <c>bTOLERANT_DEVICE_DOWNLOAD</c> is the default for the tolerant device download.
        /// </summary>
        public const bool        fDEFAULT_TOLERANT_DEVICE_DOWNLOAD = true;

        /// <summary>
        /// <c>sDEFAULT_CLOUD_UPDATE_URL</c> is the default url for the cloud update server
        /// </summary>
        public const string      sDEFAULT_CLOUD_UPDATE_URL          = "https://updates.example/dataserv/Update";

        /// <summary>
        /// <c>fDEFAULT_USE_PROXY</c> is the default for the option to use a proxy.
        /// </summary>
        public const bool        fDEFAULT_USE_PROXY                 = false;

        /// <summary>
        /// <c>sDEFAULT_PROXY_HOST</c> is the default host address of a proxy.
        /// </summary>
        public const string      sDEFAULT_PROXY_HOST                = "";

        /// <summary>
        /// <c>lDEFAULT_PROXY_PORT</c> is the default port of the proxy.
        /// </summary>
        public const long        lDEFAULT_PROXY_PORT                = 80L;

        #region IConfigParametersDefaults

        /// <summary>
        /// Defines the default tolerant device download.
        /// </summary>
        public bool TolerantDeviceDownload { get { return fDEFAULT_TOLERANT_DEVICE_DOWNLOAD; } }

        /// <summary>
        /// Defines the default cloud update url.
        /// </summary>
        public string CloudUpdateUrl { get { return sDEFAULT_CLOUD_UPDATE_URL; } }

        /// <summary>
        /// Defines the default for the use proxy option.
        /// </summary>
        public bool UseProxy { get { return fDEFAULT_USE_PROXY; } }

        /// <summary>
        /// Defines the default host address of a proxy.
        /// </summary>
        public string ProxyHost { get { return sDEFAULT_PROXY_HOST; } }

        /// <summary>
        /// Defines the default port of the proxy.
        /// </summary>
        public long ProxyPort { get { return lDEFAULT_PROXY_PORT; } }

        #endregion
    }
}
