/*
 * Shows a waiting state with a hint, an optional duration row and a cancel button; it works like
 * the update progress view but has no device row. The constructor sets the default hint, empties
 * the duration value and enables cancel. The duration row's visibility is left as it is until
 * ShowDuration or HideDuration is called. A cancel click swaps the hint to a pending-cancellation
 * text, disables the button and raises BtnCancelClick. The owner re-enables the button with
 * EnableBtnCancel.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dratalix.CS.ServiceApp.Controls
{
    public partial class WaitProgressView : UserControl
    {
        public WaitProgressView()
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
            this.SetHintText(Properties.Resources.sLbHintWaitProgress);
            this.SetDurationValue(string.Empty);
            this.EnableBtnCancel(true);

            // Attached only here, so the handler runs once per click.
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
            return bdrWaitProgressView;
        }

        public void Hide()
        {
            // Hidden keeps the border's layout space rather than collapsing it.
            this.GetView().Visibility = Visibility.Hidden;
        }

        public void SetHintText(string _sHintText)
        {
            lbHintWaitProgress.Content = _sHintText;
        }

        public void ShowDuration()
        {
            spDuration.Visibility = Visibility.Visible;
        }

        public void HideDuration()
        {
            spDuration.Visibility = Visibility.Hidden;
        }

        public void SetDurationText(string _sDurationText)
        {
            lbWaitProgressDurationText.Content = _sDurationText;
        }

        public void SetDurationValue(string _sDurationValue)
        {
            tbWaitProgressDurationValue.Text = _sDurationValue;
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
            this.SetHintText(Properties.Resources.sLbHintWaitPendingCancelation);
            // Disabling before raising the event means a click signals cancel at most once until
            // EnableBtnCancel(true) is called.
            btnCancel.IsEnabled = false;
            this.FireEventBtnCancelClick(e);
        }

        /// <summary>
        /// Fires the event "BtnCancelClick".
        /// </summary>
        /// <param name="_eventArgs">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void FireEventBtnCancelClick(System.Windows.RoutedEventArgs _eventArgs)
        {
            // With no subscribers, the click only changes the hint and disables the button.
            BtnCancelClick?.Invoke(this, _eventArgs);
        }

        #endregion CANCEL
    }
}
