/*
 * Progress panel for a running device check, with a hint label, a device caption and value, and a
 * cancel button. Construction shows the progress hint, clears the device value and enables cancel.
 * Clicking cancel switches the hint to a pending-cancellation text, disables the button and raises
 * BtnCancelClick, leaving the actual stopping to the subscriber. The host feeds progress through
 * SetDevicesText and SetDevicesValue.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dratalix.CS.ServiceApp.Controls
{
    public partial class CheckDevicesProgressView : UserControl
    {
        public event EventHandler<RoutedEventArgs> BtnCancelClick;

        public CheckDevicesProgressView()
        {
            InitializeComponent();

            InitControls();
        }

        public void Init()
        {
        }

        /// <summary>
        /// Controls dieses CheckDeviceStepView initialisieren.
        /// Initalisierung, die bereits auf Controls zugreift
        /// (Events setzen, Controls mit Inhalt füllen).
        /// </summary>
        private void InitControls()
        {
            this.SetHintText( Properties.Resources.sLbHintCheckDevicesProgress);
            // Starts with an empty string so the value field shows nothing until the first
            // progress update arrives.
            this.SetDevicesValue( string.Empty);
            EnableBtnCancel( true);

            btnCancel.Click += OnBtnCancel_Click;
        }

        public void EnableBtnCancel(bool _fEnabled)
        {
            btnCancel.IsEnabled = _fEnabled;
        }

        public Border GetView()
        {
            return bdrCheckDevicesProgressView;
        }

        /// <summary>
        /// Diese View verstecken.
        /// </summary>
        public void Hide()
        {
            this.GetView().Visibility = Visibility.Collapsed;
        }

        public void SetHintText(string _sHintText)
        {
            lbHintCheckDevicesProgress.Content = _sHintText;
        }

        public void SetDevicesText(string _sDevicesText)
        {
            lbProgressDevicesText.Content = _sDevicesText;
        }

        public void SetDevicesValue(string _sDevicesValue)
        {
            tbProgressDevicesValue.Text = _sDevicesValue;
        }

        /// <summary>
        /// Event: Btn Cancel wurde geklickt.
        /// </summary>
        private void OnBtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // The new hint and the disabled button show that cancellation has been requested but
            // is not yet done, and they stop repeated clicks from raising the event again.
            this.SetHintText( Properties.Resources.sLbHintCheckDevicesPendingCancelation);
            this.btnCancel.IsEnabled = false;            

            FireEventBtnCancelClick(e);
        }

        private void FireEventBtnCancelClick(RoutedEventArgs _eventArgs)
        {
            this.BtnCancelClick?.Invoke(this, _eventArgs);
        }
    }
}
