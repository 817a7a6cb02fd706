/*
 * Shows update progress as a hint, optional duration and device-count rows, and a cancel button
 * whose click is forwarded through BtnCancelClick. The owner fills and toggles the rows through
 * the public setters. The constructor starts with the default hint, the duration row hidden, empty
 * values and cancel enabled. A cancel click switches the hint to a pending-cancellation text and
 * disables the button before raising the event. The button stays disabled until
 * EnableBtnCancel(true) is called.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dratalix.CS.ServiceApp.Controls
{
    public partial class UpdateProgressView : UserControl
    {
        public UpdateProgressView()
        {
            InitializeComponent();
            InitControls();
        }

        #region INIT

        /// <summary>
        /// Empty; all setup happens in the constructor through InitControls.
        /// </summary>
        public void Init()
        {
        }

        private void InitControls()
        {
            this.SetHintText(Properties.Resources.sLbHintUpdateProgress);
            // Only the duration row is hidden at start; the devices row keeps whatever visibility
            // it already has.
            this.HideDuration();
            this.SetDurationValue(string.Empty);
            this.SetDevicesValue(string.Empty);
            this.EnableBtnCancel(true);

            // Attached once in the constructor, so each click runs the handler once.
            this.btnCancel.Click += new RoutedEventHandler(OnBtnCancel_Click);
        }

        #endregion INIT

        #region EVENTS

        /// <summary>Defines Event "BtnCancelClick".</summary>
        public event System.EventHandler<System.Windows.RoutedEventArgs> BtnCancelClick;

        #endregion EVENTS

        #region UPDATEVIEWELEMENT

        public void EnableBtnCancel(bool _fEnabled)
        {
            btnCancel.IsEnabled = _fEnabled;
        }

        public Border GetView()
        {
            return bdrUpdateProgressView;
        }

        public void Hide()
        {
            // Hides the outer border, which wraps the whole view; Hidden keeps its layout space,
            // unlike Collapsed.
            this.GetView().Visibility = Visibility.Hidden;
        }

        public void SetHintText(string _sHintText)
        {
            lbHintUpdateProgress.Content = _sHintText;
        }

        public void ShowDuration()
        {
            spDuration.Visibility = Visibility.Visible;
        }

        public void ShowDevices()
        {
            spDevices.Visibility = Visibility.Visible;
        }

        public void HideDuration()
        {
            // Hidden keeps the row's space, so showing it again does not shift the layout.
            spDuration.Visibility = Visibility.Hidden;
        }

        public void HideDevices()
        {
            spDevices.Visibility = Visibility.Hidden;
        }

        public void SetDurationText(string _sDurationText)
        {
            lbUpdateProgressDurationText.Content = _sDurationText;
        }

        public void SetDurationValue(string _sDurationValue)
        {
            tbUpdateProgressDurationValue.Text = _sDurationValue;
        }

        public void SetDevicesText(string _sDevicesText)
        {
            lbUpdateProgressDevicesText.Content = _sDevicesText;
        }

        public void SetDevicesValue(string _sDevicesValue)
        {
            tbUpdateProgressDevicesValue.Text = _sDevicesValue;
        }

        #endregion UPDATEVIEWELEMENT

        #region CANCEL

        /// <summary>
        /// Handles the Click event of the BtnCancel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OnBtnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.SetHintText(Properties.Resources.sLbHintUpdatePendingCancelation);
            // Disabled before the event fires, so further clicks cannot raise it again while
            // cancellation is pending.
            btnCancel.IsEnabled = false;
            this.FireEventBtnCancelClick(e);
        }

        /// <summary>
        /// Fires the event "BtnCancelClick".
        /// </summary>
        /// <param name="_eventArgs">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void FireEventBtnCancelClick(System.Windows.RoutedEventArgs _eventArgs)
        {
            // With no subscribers, the click only updates the hint and disables the button.
            BtnCancelClick?.Invoke(this, _eventArgs);
        }

        #endregion CANCEL
    }
}
