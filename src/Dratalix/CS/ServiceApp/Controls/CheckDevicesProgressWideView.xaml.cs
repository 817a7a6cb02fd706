/*
 * Wide-layout progress panel with only a hint text and a cancel button, without the device caption
 * and value that CheckDevicesProgressView has. Construction sets the progress hint and enables
 * cancel. A click swaps in the pending-cancellation hint, disables the button and raises
 * BtnCancelClick for the host to act on.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dratalix.CS.ServiceApp.Controls
{
    public partial class CheckDevicesProgressWideView : UserControl
    {
        public event EventHandler<RoutedEventArgs> BtnCancelClick;

        public CheckDevicesProgressWideView()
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
            EnableBtnCancel( true);

            btnCancel.Click += OnBtnCancel_Click;
        }

        public void EnableBtnCancel(bool _fEnabled)
        {
            btnCancel.IsEnabled = _fEnabled;
        }

        public Border GetView()
        {
            return bdrCheckDevicesProgressWideView;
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
            tbHintCheckDevicesProgress.Text = _sHintText;
        }

        /// <summary>
        /// Event: Btn Cancel wurde geklickt.
        /// </summary>
        private void OnBtnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.SetHintText( Properties.Resources.sLbHintCheckDevicesPendingCancelation);
            // The button stays disabled after the event is raised; only EnableBtnCancel turns it
            // back on, so a host that reuses this view must call it.
            this.btnCancel.IsEnabled = false;

            this.FireEventBtnCancelClick(e);
        }

        private void FireEventBtnCancelClick(RoutedEventArgs _eventArgs)
        {
            this.BtnCancelClick?.Invoke(this, _eventArgs);
        }
    }
}
