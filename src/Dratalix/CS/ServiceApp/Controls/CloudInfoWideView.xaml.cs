/*
 * Wide-layout version of the cloud download info panel. It behaves the same way as CloudInfoView:
 * the details hint is formatted with the application name, the retry and continue clicks are
 * re-raised as BtnRetryDownloadClick and BtnContinueClick, and the last-success timestamp line is
 * rebuilt on each call.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dratalix.CS.ServiceApp.Controls
{
    public partial class CloudInfoWideView : UserControl
    {
        /// <summary>
        /// Short date and short time, in the current culture, separated by one space.
        /// </summary>
        private const string sFORMAT_DATETIME_CLOUD_LAST_UPDATE = "{0} {1}";

        /// <summary>
        /// Dash shown when there is no successful download time.
        /// </summary>
        private const string sTEXT_INVALID_LAST_CLOUD_TIME = "-";
        private const string sSPACE = " ";

        public event EventHandler<RoutedEventArgs> BtnRetryDownloadClick;
        public event EventHandler<RoutedEventArgs> BtnContinueClick;

        public CloudInfoWideView()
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
            // The resource format receives the application name as its only argument; a format
            // that references {1} or higher throws a FormatException here, during construction.
            tbHintCloudInfoDetails.Text =
                    string.Format(Properties.Resources.sFormatTbHintCloudInfoConnectionErrorDetails, "Zenvidex Service App");

            btnRetryDownload.Click += OnBtnRetryDownload_Click;
            btnContinue.Click += OnBtnContinue_Click;
        }
        public Border GetView()
        {
            return bdrCloudInfoWideView;
        }

        public void Hide()
        {
            this.GetView().Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Each call first resets the text to the label plus a space, so calling it again replaces
        /// the old timestamp instead of stacking a second one.
        /// </summary>
        public void SetDateTimeLastDownloadSuccess( DateTime? _dtnLastDownloadSuccess)
        {
            // Formatstring vorbereiten
            tbDateTimeLastDownloadSuccess.Text = Properties.Resources.sLbCloudDateTimeLastDownloadSuccess + sSPACE;

            // Gültiger Wert
            if (_dtnLastDownloadSuccess.HasValue)
            {
                // Text
                string sDateTime = string.Format(sFORMAT_DATETIME_CLOUD_LAST_UPDATE,
                                                _dtnLastDownloadSuccess.Value.ToShortDateString(),
                                                _dtnLastDownloadSuccess.Value.ToShortTimeString());

                // With a value, the line becomes the label, a space, the short date, a space and
                // the short time.
                tbDateTimeLastDownloadSuccess.Text += sDateTime;
            }
            else
            {
                // For null, the dash is appended, so the line reads as the label followed by " -".
                tbDateTimeLastDownloadSuccess.Text += sTEXT_INVALID_LAST_CLOUD_TIME;
            }
        }

        private void OnBtnRetryDownload_Click(object sender, RoutedEventArgs e)
        {
            FireEventBtnRetryDownloadClick(e);
        }

        private void OnBtnContinue_Click(object sender, RoutedEventArgs e)
        {
            FireEventBtnContinueClick(e);
        }

        private void FireEventBtnRetryDownloadClick( RoutedEventArgs _eventArgs)
        {
            this.BtnRetryDownloadClick?.Invoke(this, _eventArgs);
        }

        private void FireEventBtnContinueClick( RoutedEventArgs _eventArgs)
        {
            this.BtnContinueClick?.Invoke(this, _eventArgs);
        }
    }
}
