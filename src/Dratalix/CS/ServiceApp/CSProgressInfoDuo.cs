using System;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// Pair of progress infos of a download: one for the whole download, one for the current device.
    /// </summary>
    public class CSProgressInfoDuo
    {
        /// <summary>
        /// Progress of the whole download (all devices).
        /// </summary>
        private readonly CSProgressInfo m_piTotal;

        /// <summary>
        /// Progress of the device being downloaded.
        /// </summary>
        private readonly CSProgressInfo m_piDevice;

        public CSProgressInfo InfoTotal
        {
            get
            {
                return m_piTotal;
            }
        }

        public CSProgressInfo InfoDevice
        {
            get
            {
                return m_piDevice;
            }
        }

        /// <summary>
        /// Creates both progress infos with the given default transmission speed.
        /// </summary>
        /// <param name="_dDefaultTransmissionSpeed">Transmission speed in bytes/s used until a real rate is measured.</param>
        public CSProgressInfoDuo(double _dDefaultTransmissionSpeed)
        {
            m_piTotal = new CSProgressInfo(_dDefaultTransmissionSpeed);
            m_piDevice = new CSProgressInfo(_dDefaultTransmissionSpeed);
        }
    }
}
