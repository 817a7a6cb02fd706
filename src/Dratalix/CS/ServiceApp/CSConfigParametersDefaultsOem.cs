/*
 * Supplies fixed default configuration values through IConfigParametersDefaults. Tolerant device
 * download is on, the cloud update URL is a constant, and the proxy is off with an empty host and
 * port 80. Each getter returns a literal, so every instance yields identical values, and port 80
 * is returned even though no proxy is used.
 */
namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// Dratalix service app default parameters.
    /// </summary>
    public class CSConfigParametersDefaultsOem : IConfigParametersDefaults
    {
        public bool TolerantDeviceDownload
        {
            get
            {
                return true;
            }
        }

        private const string sDEFAULT_CLOUD_UPDATE_URL = "https://update-server.example/dataserv/Update";
        public string CloudUpdateUrl
        {
            get
            {
                return sDEFAULT_CLOUD_UPDATE_URL;
            }
        }

        public bool UseProxy
        {
            get
            {
                return false;
            }
        }

        public string ProxyHost
        {
            get
            {
                return "";
            }
        }

        public long ProxyPort
        {
            get
            {
                return 80;
            }
        }
    }
}
