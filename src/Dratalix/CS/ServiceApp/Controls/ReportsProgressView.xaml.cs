/*
 * Shows a reports progress panel with a hint label, an info text, a "remaining / total" counter
 * and a cancel button. The constructor calls InitControls, which runs Init to reset the texts and
 * enable the button, and then attaches the click handler once. Init is public, so an owner can
 * reset the panel later without attaching the handler again. A cancel click replaces the hint with
 * a pending-cancellation text and forwards the click through BtnCancelClick. The counter shows the
 * reports still to do, not the reports done.
 */
using System.Windows;
using System.Windows.Controls;

namespace Dratalix.CS.ServiceApp.Controls
{
    /// <summary>
    /// Interaction logic for ReportsProgressView.xaml
    /// </summary>
    public partial class ReportsProgressView : UserControl
    {
        #region MEMBERS

        private const string sFORMAT_PROGRESS = "{0} / {1}";

        /// <summary>
        /// Nesting depth of BeginUpdate calls; IsUpdating reports true while it is above zero.
        /// </summary>
        private int m_nUpdating;

        #endregion MEMBERS

        public ReportsProgressView()
        {
            InitializeComponent();
            m_nUpdating = 0;

            InitControls();
        }

        #region UPDATE

        /// <summary>
        /// Sets the flag for updating the tabitem.
        /// </summary>
        private void BeginUpdate()
        {
            ++m_nUpdating;
        }

        /// <summary>
        /// Clears the flag for updating the tabitem.
        /// </summary>
        private void EndUpdate()
        {
            // The guard stops the counter from going below zero when EndUpdate is called more
            // often than BeginUpdate, so an unmatched call does not upset later nesting.
            if (m_nUpdating > 0)
            {
                --m_nUpdating;
            }
        }

        /// <summary>
        /// Indicates if the tabitem is in update mode.
        /// </summary>
        /// <returns>The flag indicates if the tabitem is in update mode.</returns>
        private bool IsUpdating()
        {
            return m_nUpdating > 0;
        }

        #endregion UPDATE

        #region INIT

        /// <summary>
        /// Restores the starting look: default hint, empty info and counter, cancel enabled. This
        /// also undoes the pending-cancellation hint that the click handler sets.
        /// </summary>
        public void Init()
        {
            this.lbHintReportsProgress.Content = Properties.Resources.sLbHintReportsProgress;
            this.tbReportsProgressInfo.Text = string.Empty;
            this.tbReportsProgressValue.Text = string.Empty;
            this.EnableBtnCancel(true);
        }

        private void InitControls()
        {
            this.Init();

            // Subscribed here rather than in Init, so repeated Init calls do not attach the
            // handler more than once.
            this.btnCancel.Click += new RoutedEventHandler(OnBtnCancel_Click);
        }

        #endregion INIT

        #region EVENTS

        /// <summary>Defines Event "BtnCancelClick".</summary>
        public event System.EventHandler<System.Windows.RoutedEventArgs> BtnCancelClick;

        #endregion EVENTS

        #region VIEW

        public void EnableBtnCancel(bool _fEnabled)
        {
            btnCancel.IsEnabled = _fEnabled;
        }

        public Border GetView()
        {
            return bdrReportsProgressView;
        }

        public void Hide()
        {
            this.GetView().Visibility = Visibility.Hidden;
        }

        public void SetProgressInfo(string _sProgressInfo)
        {
            tbReportsProgressInfo.Text = _sProgressInfo;
        }

        public void SetProgressState(int _nNumberOfReports, int _nTotalNumberOfReports)
        {
            // Both counts are cast to unsigned before the subtraction in the helper; for 3 of 10
            // reports done, the counter reads "7 / 10".
            tbReportsProgressValue.Text = GenerateElementProgressString((uint)_nNumberOfReports, (uint)_nTotalNumberOfReports);
        }

        private string GenerateElementProgressString(uint _nNumberOfElementsDone, uint _nTotalNumberOfElements)
        {
            // Remaining equals total minus done, computed in unsigned arithmetic and then cast
            // back to int for display.
            int nReportsTodo = (int)(_nTotalNumberOfElements - _nNumberOfElementsDone);
            return string.Format(sFORMAT_PROGRESS, nReportsTodo, _nTotalNumberOfElements);
        }

        #endregion VIEW

        #region CANCEL

        private void OnBtnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The hint changes before the event fires. Unlike the update and wait progress views,
            // this view leaves the cancel button enabled after a click.
            lbHintReportsProgress.Content = Properties.Resources.sLbHintReportsProgressPendingCancelation;
            this.FireEventBtnCancelClick(e);
        }

        private void FireEventBtnCancelClick(System.Windows.RoutedEventArgs _eventArgs)
        {
            // With no subscribers, a click only changes the hint.
            BtnCancelClick?.Invoke(this, _eventArgs);
        }

        #endregion CANCEL
    }
}
