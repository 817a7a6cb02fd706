/*
 * Information panel about cloud downloads that shows when the last download succeeded and offers
 * retry and continue buttons. InitControls fills the details hint from a localized format string
 * that takes the application name, then wires both buttons. Each click is forwarded unchanged as
 * BtnRetryDownloadClick or BtnContinueClick, leaving the decision to the host.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dratalix.CS.ServiceApp.Controls
{
    public partial class CloudInfoView : UserControl
    {
        /// <summary>
        /// Joins the short date and the short time with a space; both parts follow the current
        /// culture.
        /// </summary>
        private const string sFORMAT_DATETIME_CLOUD_LAST_UPDATE = "{0} {1}";

        /// <summary>
        /// Shown in place of a timestamp when no successful download is known.
        /// </summary>
        private const string sTEXT_INVALID_LAST_CLOUD_TIME = "-";
        private const string sSPACE = " ";

        public event EventHandler<RoutedEventArgs> BtnRetryDownloadClick;
        public event EventHandler<RoutedEventArgs> BtnContinueClick;

        public CloudInfoView()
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
            // The application name fills {0} of the resource format; string.Format ignores an
            // extra argument if the format has no placeholder.
            lbHintCloudInfoDetails.Text =
                    string.Format(Properties.Resources.sFormatTbHintCloudInfoConnectionErrorDetails, "Zenvidex Service App");

            btnRetryDownload.Click += OnBtnRetryDownload_Click;
            btnContinue.Click += OnBtnContinue_Click;
        }
        public Border GetView()
        {
            return bdrCloudInfoView;
        }

        public void Hide()
        {
            this.GetView().Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The label is assigned rather than appended, so repeated calls replace the line instead
        /// of adding to it. A value yields the label, a space, the culture's short date, a space
        /// and the short time. Null yields the label followed by " -".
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

                tbDateTimeLastDownloadSuccess.Text += sDateTime;
            }
            else
            {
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
