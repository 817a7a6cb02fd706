/*
 * Tracks the progress of a byte transfer spread over devices and estimates how long it still takes
 * and when it ends. A caller sets the total bytes, device count, start time and fallback speed
 * through the SetEnvironment overloads, then calls CalculateState repeatedly with the cumulative
 * number of bytes sent. Each call recomputes bytes left, percentage, elapsed time, speed, time
 * left, total time and end time from the stored start time and totals. Device counts are only
 * stored and exposed, and the copy constructor takes a snapshot of every value.
 */
using System;

namespace Dratalix.CS.ServiceApp
{
    /// <summary>
    /// Provides information about the progress of a background operation, for example download or upload.
    /// </summary>
    public class CSProgressInfo
    {
        /// <summary>
        /// The minimum transmission speed of a background operation in bytes per second.
        /// </summary>
        public const double dMIN_TRANSMISSION_SPEED = 10; // bytes/s

        /// <summary>
        /// Device counts are held for callers only; CalculateState reads neither of them.
        /// </summary>
        private uint m_nTotalDevices    = 0;
        private uint m_nTransmittedDevices  = 0;
        private uint m_nTotalBytes      = 0;
        private uint m_nTransmittedBytes    = 0;
        /// <summary>
        /// Derived by CalculateState as total minus transmitted, clamped to zero when more bytes
        /// were reported than the total.
        /// </summary>
        private uint m_nBytesLeft       = 0;
        private int m_nProgressValue    = 0;

        private DateTime m_dtStartTime = System.DateTime.MinValue;
        private TimeSpan m_tsTotalTime  = TimeSpan.FromMilliseconds(0);
        private TimeSpan m_tsTimePassed = TimeSpan.FromMilliseconds(0);
        private TimeSpan m_tsTimeLeft   = TimeSpan.FromMilliseconds(0);
        private DateTime m_dtEndTime = System.DateTime.MinValue;

        private double m_dTransmissionSpeed = 0;
        /// <summary>
        /// Speed used whenever no measured speed can be derived, for example before any time has
        /// passed or any byte was sent.
        /// </summary>
        private double m_dDefaultTransmissionSpeed = CSDLConst.dDEFAULT_TRANSMISSION_SPEED; // bytes/s

        public uint TotalDevices
        {
            get
            {
                return m_nTotalDevices;
            }
        }

        public uint TransmittedDevices
        {
            get
            {
                return m_nTransmittedDevices;
            }
            set
            {
                m_nTransmittedDevices = value;
            }
        }

        public uint TotalBytes
        {
            get
            {
                return m_nTotalBytes;
            }
        }

        public uint TransmittedBytes
        {
            get
            {
                return m_nTransmittedBytes;
            }
        }

        public uint BytesLeft
        {
            get
            {
                return m_nBytesLeft;
            }
        }

        public int ProgressValue
        {
            get
            {
                return m_nProgressValue;
            }
        }

        public System.DateTime StartTime
        {
            get
            {
                return m_dtStartTime;
            }
        }

        public TimeSpan TotalTime
        {
            get
            {
                return m_tsTotalTime;
            }
        }

        public TimeSpan TimePassed
        {
            get
            {
                return m_tsTimePassed;
            }
        }

        public TimeSpan TimeLeft
        {
            get
            {
                return m_tsTimeLeft;
            }
        }

        public System.DateTime EndTime
        {
            get
            {
                return m_dtEndTime;
            }
        }

        public double TransmissionSpeed
        {
            get
            {
                return m_dTransmissionSpeed;
            }
        }

        public double DefaultTransmissionSpeed
        {
            get
            {
                return m_dDefaultTransmissionSpeed;
            }
            set
            {
                // Any value not greater than zero, NaN included, falls back to the library default
                // so the fallback speed stays positive.
                if (value > 0)
                {
                    m_dDefaultTransmissionSpeed = value;
                }
                else
                {
                    m_dDefaultTransmissionSpeed = CSDLConst.dDEFAULT_TRANSMISSION_SPEED; // bytes/s
                }
            }
        }

        public CSProgressInfo()
            : this(CSDLConst.dDEFAULT_TRANSMISSION_SPEED)
        {
        }

        public CSProgressInfo(double _dDefaultTransmissionSpeed)
            : this(System.DateTime.MinValue, _dDefaultTransmissionSpeed)
        {
        }

        /// <summary>
        /// End time starts equal to the start time, and all counters, spans and the measured speed
        /// start at zero.
        /// </summary>
        public CSProgressInfo(System.DateTime _dtStartTime, double _dDefaultTransmissionSpeed) 
            : this(0, 0, 0, 0, 0, 0, _dtStartTime, TimeSpan.FromMilliseconds(0), TimeSpan.FromMilliseconds(0), TimeSpan.FromMilliseconds(0), _dtStartTime, 0, _dDefaultTransmissionSpeed)
        {
        }

        /// <summary>
        /// Copies every value through the public getters, so the snapshot does not change when the
        /// source is recalculated later; a null argument throws when its properties are read.
        /// </summary>
        public CSProgressInfo(CSProgressInfo _csProgressInfo)
            : this(_csProgressInfo.TotalDevices, _csProgressInfo.TransmittedDevices, _csProgressInfo.TotalBytes, _csProgressInfo.TransmittedBytes, _csProgressInfo.BytesLeft, _csProgressInfo.ProgressValue, _csProgressInfo.StartTime, _csProgressInfo.TotalTime, _csProgressInfo.TimePassed, _csProgressInfo.TimeLeft, _csProgressInfo.EndTime, _csProgressInfo.TransmissionSpeed, _csProgressInfo.DefaultTransmissionSpeed)
        {
        }

        CSProgressInfo(uint _nTotalDevices, uint _nTransmittedDevices, uint _nTotalBytes, uint _nTransmittedBytes, uint _nBytesLeft, int _nProgressValue, System.DateTime _dtStartTime, TimeSpan _tsTotalTime, TimeSpan _tsTimePassed, TimeSpan _tsTimeLeft, 
            System.DateTime _dtEndTime, double _dTransmissionSpeed, double _dDefaultTransmissionSpeed)
        {
            m_nTotalDevices = _nTotalDevices;
            m_nTransmittedDevices = _nTransmittedDevices;
            m_nTotalBytes = _nTotalBytes;
            m_nTransmittedBytes = _nTransmittedBytes;
            m_nBytesLeft = _nBytesLeft;
            m_nProgressValue = _nProgressValue;

            m_dtStartTime = _dtStartTime;
            m_tsTotalTime = _tsTotalTime;
            m_tsTimePassed = _tsTimePassed;
            m_tsTimeLeft = _tsTimeLeft;
            m_dtEndTime = _dtEndTime;

            m_dTransmissionSpeed = _dTransmissionSpeed;
            // Assigned through the property so a non-positive default passed by any constructor is
            // replaced in the same way as by the setter.
            this.DefaultTransmissionSpeed = _dDefaultTransmissionSpeed;
        }

        public void SetEnvironment(uint? _nnTotalBytes)
        {
            SetEnvironment(_nnTotalBytes, null);
        }
        /// <summary>
        /// A null argument leaves that total unchanged, so bytes and devices can be set
        /// independently.
        /// </summary>
        public void SetEnvironment(uint? _nnTotalBytes, uint? _nnTotalDevices)
        {
            if(_nnTotalBytes != null)
                m_nTotalBytes = (uint) _nnTotalBytes;

            if(_nnTotalDevices != null)
                m_nTotalDevices = (uint) _nnTotalDevices;
        }

        public void SetEnvironment(System.DateTime? _dtnStartTime)
        {
            if (_dtnStartTime != null)
            {
                m_dtStartTime = (System.DateTime)_dtnStartTime;
                // Keeps the end time from lying before a newly set start time.
                if (m_dtEndTime < m_dtStartTime)
                    m_dtEndTime = m_dtStartTime;
            }
        }

        public void SetEnvironment(double? _dnDefaultTransmissionSpeed)
        {
            if (_dnDefaultTransmissionSpeed != null)
                this.DefaultTransmissionSpeed = (double)_dnDefaultTransmissionSpeed;
        }

        public void SetEnvironment(uint? _nnTotalBytes, uint? _dwnTotalDevices, System.DateTime? _dtnStartTime, double? _dnDefaultTransmissionSpeed)
        {
            // Each null argument leaves its value untouched; the start time is applied before the
            // speed, matching the single-value overloads.
            SetEnvironment(_nnTotalBytes, _dwnTotalDevices);
            SetEnvironment(_dtnStartTime);
            SetEnvironment(_dnDefaultTransmissionSpeed);
        }

        public bool CalculateState(uint _nTransmittedBytes)
        {
            // Uses local time, so the stored start time must come from the same clock for the
            // elapsed time to be meaningful.
            return this.CalculateState(System.DateTime.Now, _nTransmittedBytes);
        }

        public bool CalculateState(System.DateTime _dtCurrentTime, uint _nTransmittedBytes)
        {
            bool bCalculationSuccessful = true;

            m_nTransmittedBytes = _nTransmittedBytes;
            // If more bytes than the total are reported, bytes left becomes zero and the call
            // reports failure, while the transmitted count is still stored.
            if(_nTransmittedBytes <= m_nTotalBytes)
                m_nBytesLeft = m_nTotalBytes - _nTransmittedBytes;
            else
            {
                m_nBytesLeft = 0;
                bCalculationSuccessful = false;
            }

            // With a total of zero the percentage stays 0; otherwise it is rounded, e.g. 250 of
            // 1000 bytes gives 25, and 1200 of 1000 gives 120.
            if (m_nTotalBytes > 0 && m_nBytesLeft >= 0)
                m_nProgressValue = (int)Math.Round((double)_nTransmittedBytes / (double)m_nTotalBytes * 100);
            else
                m_nProgressValue = 0;

            // A start time later than the current time yields a negative span, which takes the
            // fallback speed branch below.
            m_tsTimePassed = _dtCurrentTime - m_dtStartTime;
            if (m_tsTimePassed.TotalSeconds > 0 && _nTransmittedBytes > 0)
            {
                double dTransmissionSpeed = _nTransmittedBytes / m_tsTimePassed.TotalSeconds;
                // Example: 250 bytes after 5 s gives 50 bytes/s, while 20 bytes after 10 s gives 2
                // bytes/s and is raised to the 10 bytes/s floor.
                m_dTransmissionSpeed = Math.Max(dTransmissionSpeed, dMIN_TRANSMISSION_SPEED);
            }
            else
            {
                // Without elapsed time or sent bytes the fallback speed is used and the result is
                // marked as an estimate by returning false.
                m_dTransmissionSpeed = m_dDefaultTransmissionSpeed;
                bCalculationSuccessful = false;
            }

            // Example: 750 bytes left at 50 bytes/s gives 15 s, so total time becomes 5 s passed
            // plus 15 s, i.e. 20 s.
            double dTimeLeftInSeconds = Math.Round((double)m_nBytesLeft / m_dTransmissionSpeed);
            if (Double.IsInfinity(dTimeLeftInSeconds))
            {
                // An infinite estimate is stored as the largest span, which makes the end time
                // computation below overflow.
                m_tsTimeLeft = TimeSpan.MaxValue;
                m_tsTotalTime = m_tsTimeLeft;
            }
            else
            {
                // A NaN estimate is treated as no time left.
                if (Double.IsNaN(dTimeLeftInSeconds)) { dTimeLeftInSeconds = 0; }
                m_tsTimeLeft = TimeSpan.FromSeconds(dTimeLeftInSeconds);

                m_tsTotalTime = m_tsTimePassed + m_tsTimeLeft;
            }

            try
            {
                // Adding a span that passes the largest DateTime throws
                // ArgumentOutOfRangeException, which is caught below.
                m_dtEndTime = m_dtStartTime + m_tsTotalTime;
            }
            catch (ArgumentOutOfRangeException)
            {
                // The end time is capped at the largest DateTime and the call reports failure.
                m_dtEndTime = System.DateTime.MaxValue;
                bCalculationSuccessful = false;
            }

            // False means at least one value is a fallback or was clamped, though all fields are
            // still updated.
            return bCalculationSuccessful;
        }
    }
}
