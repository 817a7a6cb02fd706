/*
 * Shows one hint panel that tells the user why a device update cannot proceed or what to do next,
 * next to a status explanation area. Init stores the update-data and device-manager sources, and
 * UpdateView queries both, so Init must run first. UpdateView runs its checks in a fixed order and
 * shows the hint for the first check that matches. ShowUpdateInfo hides all five panels before
 * showing the chosen one, so at most one hint is visible.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dratalix.CS.ServiceApp.Controls
{
    public partial class UpdateInfoView : UserControl
    {
        #region MEMBERS

        private ILogger m_log;
        private IItemExistence m_updateData;
        private IDeviceManager m_deviceManager;

        #endregion MEMBERS

        public UpdateInfoView()
        {
            InitializeComponent();
            InitControls();
        }

        #region INIT

        /// <summary>
        /// Stores the references without null checks; UpdateView dereferences them, so they must be
        /// set before it is called.
        /// </summary>
        public void Init(ILogger _log, IItemExistence _updateData, IDeviceManager _deviceManager)
        {
            m_log = _log;
            m_updateData = _updateData;
            m_deviceManager = _deviceManager;
        }

        private void InitControls()
        {
            // No hint is visible until UpdateView picks one.
            this.HideUpdateInfo();
        }

        #endregion INIT

        #region UPDATEVIEWELEMENT

        public Border GetView()
        {
            return bdrUpdateInfoView;
        }

        public void Hide()
        {
            this.GetView().Visibility = Visibility.Hidden;
        }

        public void HideUpdateInfo()
        {
            dpInfoSelectDevice.Visibility = Visibility.Hidden;
            dpInfoNoIndividualAddress.Visibility = Visibility.Hidden;
            dpInfoCheckDeviceStatus.Visibility = Visibility.Hidden;
            dpInfoCheckDevicesStatus.Visibility = Visibility.Hidden;
            dpInfoNoUpdateFiles.Visibility = Visibility.Hidden;
        }

        public void HideStatusExplanation()
        {
            ccStatusExplanation.Visibility = Visibility.Hidden;
        }

        private void ShowUpdateInfo(EnumUpdateInfo _eUpdateInfo)
        {
            // An enum value not listed here leaves the current panels unchanged.
            switch (_eUpdateInfo)
            {
                case EnumUpdateInfo.NoIndividualAddress:
                    this.ShowUpdateInfo(dpInfoNoIndividualAddress);
                    break;
                case EnumUpdateInfo.NoUpdateFiles:
                    this.ShowUpdateInfo(dpInfoNoUpdateFiles);
                    break;
                case EnumUpdateInfo.CheckDeviceStatus:
                    this.ShowUpdateInfo(dpInfoCheckDeviceStatus);
                    break;
                case EnumUpdateInfo.CheckDevicesStatus:
                    this.ShowUpdateInfo(dpInfoCheckDevicesStatus);
                    break;
                case EnumUpdateInfo.SelectDevice:
                    this.ShowUpdateInfo(dpInfoSelectDevice);
                    break;
            }
        }

        private void ShowUpdateInfo(DockPanel _dpUpdateInfo)
        {
            // Hiding every panel first leaves exactly one hint visible.
            this.HideUpdateInfo();
            _dpUpdateInfo.Visibility = Visibility.Visible;
        }

        private void ShowStatusExplanation()
        {
            ccStatusExplanation.Visibility = Visibility.Visible;
        }

        public void UpdateView()
        {
            // The explanation is shown by default and hidden only in the no-device case below.
            this.ShowStatusExplanation();

            // Missing update files take priority over every device check.
            if (!m_updateData.Exists())
            {
                this.ShowUpdateInfo(EnumUpdateInfo.NoUpdateFiles);
                return;
            }

            if (!m_deviceManager.HasDevice())
            {
                this.ShowUpdateInfo(EnumUpdateInfo.NoIndividualAddress);
                // This is the only path that hides the status explanation.
                this.HideStatusExplanation();
                return;
            }

            // No device has a state other than unknown, so the plural check-status hint is shown.
            if (!m_deviceManager.HasDeviceWithStateExceptUnknown())
            {
                this.ShowUpdateInfo(EnumUpdateInfo.CheckDevicesStatus);
                return;
            }

            // Applies when some devices are selected but the state check on the selection fails.
            // The hint is singular when exactly one selected device is in the cache and plural
            // otherwise; for example, two selected devices give CheckDevicesStatus.
            if (m_deviceManager.HasSelectedDevice() && !m_deviceManager.HasSelectedDeviceWithStateExceptUnknownAndError())
            {
                if (m_deviceManager.CountSelectedDevicesInCache() == 1)
                {
                    this.ShowUpdateInfo(EnumUpdateInfo.CheckDeviceStatus);
                    return;
                }

                this.ShowUpdateInfo(EnumUpdateInfo.CheckDevicesStatus);
                return;
            }

            // Reached when nothing is selected or a selected device passed the state check.
            this.ShowUpdateInfo(EnumUpdateInfo.SelectDevice);
        }

        #endregion UPDATEVIEWELEMENT
    }
}
