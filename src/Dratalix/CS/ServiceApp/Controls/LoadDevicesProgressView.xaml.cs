/*
 * Shows progress while devices are loaded: a hint, a device caption and a device value, plus a
 * Cancel button whose click is reported as BtnCancelClick. The starting hint, the empty device
 * value and the enabled Cancel button are applied once, in InitControls during construction; Init
 * leaves the controls as they are.
 */
using Dratalix.CS.ServiceApp.Properties;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dratalix.CS.ServiceApp.Controls
{
    public partial class LoadDevicesProgressView : UserControl
    {
        public event System.EventHandler<RoutedEventArgs>   BtnCancelClick;


        public LoadDevicesProgressView()
        {
            InitializeComponent();

            InitControls();
        }

        public void Init()
        {
        }

        private void InitControls()
        {
            SetHintText(Properties.Resources.sLbHintLoadDevicesProgress);
            SetDevicesValue(string.Empty);

            EnableBtnCancel(true);
            btnCancel.Click += OnBtnCancel_Click;
        }

        public void EnableBtnCancel(bool _fEnabled)
        {
            this.btnCancel.IsEnabled       = _fEnabled;
        }

        public Border GetView()
        {
            return (this.bdrLoadDevicesProgressView);
        }

        public void Hide()
        {
            GetView().Visibility = Visibility.Hidden;
        }

        public void SetHintText(string _sHintText)
        {
            this.lbHintLoadDevicesProgress.Content  = _sHintText;
        }

        public void SetDevicesText(string _sDevicesText)
        {
            this.lbProgressDevicesText.Content      = _sDevicesText;
        }

        public void SetDevicesValue(string _sDevicesValue)
        {
            this.tbProgressDevicesValue.Text        = _sDevicesValue;
        }

        /// <summary>
        /// Switches to the pending-cancellation hint and disables Cancel before raising the event,
        /// so the event fires at most once until a caller re-enables the button with
        /// EnableBtnCancel(true).
        /// </summary>
        private void OnBtnCancel_Click(object sender, RoutedEventArgs e)
        {
            SetHintText(Properties.Resources.sLbHintLoadDevicesPendingCancelation);
            this.btnCancel.IsEnabled        = false;

            FireEventBtnCancelClick(e);
        }

        private void FireEventBtnCancelClick(RoutedEventArgs _eventArgs)
        {
            BtnCancelClick?.Invoke(this, _eventArgs);
        }
    }
}
