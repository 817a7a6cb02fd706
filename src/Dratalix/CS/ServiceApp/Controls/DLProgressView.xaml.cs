/*
 * Displays download progress as a hint, two duration values and a device value, and reports a
 * Cancel click as BtnCancelClick. Init resets the hint, both durations and the device value, and
 * enables Cancel. It runs once during construction and can be called again to reuse the view for a
 * new run; the duration and device caption labels change only through their own setters.
 */
using Dratalix.CS.ServiceApp.Properties;
using System.Windows;
using System.Windows.Controls;

namespace Dratalix.CS.ServiceApp.Controls
{
    public partial class DLProgressView : UserControl
    {
        public event System.EventHandler<RoutedEventArgs> BtnCancelClick;

        public DLProgressView()
        {
            InitializeComponent();

            InitControls();
        }

        public void Init()
        {
            SetHintText(Properties.Resources.sLbHintDownloadProgress);
            SetDurationValues(string.Empty, string.Empty);
            SetDevicesValue(string.Empty);
            EnableBtnCancel(true);
        }

        private void InitControls()
        {
            Init();

            btnCancel.Click                         += OnBtnCancel_Click;
            this.ucInfoBlock.Init(Properties.Resources.sFormatTbHinweisFortschritt2, "Zenvidex Service App");
        }

        public void EnableBtnCancel(bool _fEnabled)
        {
            this.btnCancel.IsEnabled             = _fEnabled;
        }

        public Border GetView()
        {
            return (this.bdrDLProgressView);
        }

        public void Hide()
        {
            GetView().Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Init and a Cancel click also overwrite this hint, so text set here lasts only until the
        /// next of those.
        /// </summary>
        public void SetHintText(string _sHintText)
        {
            this.lbHintDLProgress.Content       = _sHintText;
        }

        public void SetDurationText(string _sDurationText)
        {
            this.lbDLProgressDurationText.Content   = _sDurationText;
        }

        public void SetDurationValues(string _sDurationValueDev, string _sDurationValue)
        {
            this.tbDLProgressDurationValueDev.Text  = _sDurationValueDev;
            this.tbDLProgressDurationValue.Text     = _sDurationValue;
        }

        public void SetDevicesText(string _sDevicesText)
        {
            this.lbDLProgressDevicesText.Content    = _sDevicesText;
        }

        public void SetDevicesValue(string _sDevicesValue)
        {
            this.tbDLProgressDevicesValue.Text      = _sDevicesValue;
        }

        /// <summary>
        /// Shows the pending-cancellation hint and disables Cancel before raising the event, so a
        /// repeated click cannot raise it again. Cancel stays disabled until EnableBtnCancel(true)
        /// or Init is called.
        /// </summary>
        private void OnBtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.lbHintDLProgress.Content       = Properties.Resources.sLbHintDownloadPendingCancelation;
            this.btnCancel.IsEnabled            = false;

            FireEventBtnCancelClick(e);
        }

        private void FireEventBtnCancelClick(RoutedEventArgs _eventArgs)
        {
            BtnCancelClick?.Invoke(this, _eventArgs);
        }
    }
}
