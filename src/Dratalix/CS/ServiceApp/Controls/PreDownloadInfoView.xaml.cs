/*
 * A WPF user control that shows a warning image, a title and a text list of devices to be
 * commissioned before a download, with buttons to copy that list, continue or close. UpdateView
 * picks the image and title from the downdate flag and stores the list text. UpdateButtons then
 * reads that stored text to enable the copy button, and labels the continue button from the update
 * type. Calling UpdateView first therefore keeps the copy button in step with the list. Continue
 * and Close clicks are passed on through the public events with this control as sender.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace Dratalix.CS.ServiceApp.Controls
{
    public partial class PreDownloadInfoView : UserControl
    {
        public event EventHandler<RoutedEventArgs> BtnContinueClick;
        public event EventHandler<RoutedEventArgs> BtnCloseClick;

        public PreDownloadInfoView()
        {
            InitializeComponent();

            // Must run after InitializeComponent, because the named elements it wires up exist
            // only once the XAML has been loaded.
            InitControls();
        }

        public void Init()
        {

        }

        private void InitControls()
        {
            // Starts with the image panel and the device list grid collapsed, while the downdate
            // warning panel keeps whatever visibility the XAML gives it.
            HidePreDownloadInfoViewWarning();

            btnCopyListToClipboard.Click += OnBtnCopyListToClipboard_Click;
            btnContinue.Click += OnBtnContinue_Click;
            btnClose.Click += OnBtnClose_Click;

            // The info block gets a format resource with the app name as its single argument.
            ucInfoBlock.Init(Properties.Resources.sFormatTbHinweisFortschritt2, new object[] { "Zenvidex Service App" });
        }

        public void EnableBtnContinue(bool _fEnabled)
        {
            btnContinue.IsEnabled = _fEnabled;
        }

        public Border GetView()
        {
            return bdrPreDownloadInfoView;
        }

        public void Hide()
        {
            // Collapses the outer border that GetView returns, which removes the whole view from
            // layout.
            GetView().Visibility = Visibility.Collapsed;
        }

        public void HidePreDownloadInfoViewDowndateWarning()
        {
            // spPreDownloadInfoImage is shared with the device list pair below, so hiding this
            // pair also hides the image while the list grid is shown.
            spPreDownloadInfoImage.Visibility = Visibility.Collapsed;
            spDowndateWarning.Visibility = Visibility.Collapsed;
        }

        public void ShowPreDownloadInfoViewDowndateWarning()
        {
            spPreDownloadInfoImage.Visibility = Visibility.Visible;
            spDowndateWarning.Visibility = Visibility.Visible;
        }

        // list of devices to be commissioned
        public void HidePreDownloadInfoViewWarning()
        {
            // Also collapses the shared image panel, even while the downdate warning panel is
            // visible.
            spPreDownloadInfoImage.Visibility = Visibility.Collapsed;
            gridListOfDevicesToBeCommissioned.Visibility = Visibility.Collapsed;
        }

        public void ShowPreDownloadInfoViewWarning()
        {
            spPreDownloadInfoImage.Visibility = Visibility.Visible;
            gridListOfDevicesToBeCommissioned.Visibility = Visibility.Visible;
        }

        private void SetImage(string _sImageResource)
        {
            // An empty name, or a resource that is not a Viewbox, leaves the previous image in
            // place. FindResource throws if the key cannot be found at all.
            if(string.IsNullOrEmpty(_sImageResource) == false)
            {
                Viewbox oViewBox = FindResource(_sImageResource) as Viewbox;
                if(oViewBox != null)
                {
                    ccImage.Content =oViewBox;
                }
            }
        }

        /// <summary>
        /// For example, with _fIsDowndate true the view shows "ImgAchtung2" and the downdate title
        /// text, and with false it shows "ImgAchtung" and the standard title.
        /// </summary>
        public void UpdateView(string _sListOfDevicesToBeCommissionedText, bool _fIsDowndate)
        {
            // currently no other image than warnings are used on this view
            string sImageResource = "ImgAchtung";
            if(_fIsDowndate == true)
            {
                sImageResource = "ImgAchtung2";
            }

            SetImage(sImageResource);

            string sTbListOfDevicesToBeCommissioned = Properties.Resources.sTbListOfDevicesToBeCommissioned;
            if(_fIsDowndate == true)
            {
                sTbListOfDevicesToBeCommissioned = Properties.Resources.sTbListOfDevicesToBeCommissionedProgPhysAddressDowndate;

            }
            tbTitleListOfDevicesToBeCommissioned.Text = sTbListOfDevicesToBeCommissioned;
            SetListOfDevicesToBeCommissionedText(_sListOfDevicesToBeCommissionedText);
        }

        private string GetListOfDevicesToBeCommissionedText()
        {
            if(tbListOfDevicesToBeCommissioned.Text == null)
            {
                return string.Empty;
            }
            return tbListOfDevicesToBeCommissioned.Text;
        }

        private bool IsListOfDevicesToBeCommissionedEmpty()
        {
            // A null Text counts as not empty, so the copy button stays enabled. Only a
            // zero-length string disables it.
            if(tbListOfDevicesToBeCommissioned.Text == null)
            {
                return false;
            }
            return GetListOfDevicesToBeCommissionedText().Length <= 0;
        }


        private void SetListOfDevicesToBeCommissionedText(string _sListOfDevicesToBeCommissionedText)
        {
            tbListOfDevicesToBeCommissioned.Text = _sListOfDevicesToBeCommissionedText;
        }

        public void UpdateButtons(EnumUpdateType _eUpdateType, bool _fIsDowndate)
        {
            // button to copy the list of devices that need to be commissioned inside of ETS ...
            SetButtonIsEnabled(btnCopyListToClipboard, !IsListOfDevicesToBeCommissionedEmpty());
            // DownloadAndManualUpdate and any unlisted enum value fall through to the same plain
            // download labels.
            switch(_eUpdateType)
            {
                case EnumUpdateType.DownloadAndAutoUpdate:
                    {
                        btnContinue.Content = Properties.Resources.sBtnStartDLAndUpdate;

                        if (_fIsDowndate == true)
                        {
                            // The downdate label joins two resource strings with no separator
                            // added between them.
                            btnContinue.Content = Properties.Resources.sBtnStartExtensionForDowndate + Properties.Resources.sBtnStartDLAndDowndate;
                        }
                        break;
                    }
                case EnumUpdateType.DownloadAndManualUpdate:
                default:
                    {
                        btnContinue.Content = Properties.Resources.sBtnStartDL;
                        if (_fIsDowndate == true)
                        {
                            btnContinue.Content = Properties.Resources.sBtnStartDLSingle;

                        }
                        break;
                    }
            }
        }

        private delegate void DelegateSetButtonIsEnabled(Button _btn, bool _fEnabled);
        /// <summary>
        /// Re-invokes itself synchronously on the button's dispatcher when called from another
        /// thread, so IsEnabled is only set on the UI thread. A null button is ignored.
        /// </summary>
        private void SetButtonIsEnabled(Button _btn, bool _fEnabled)
        {
            if (_btn == null)
            {
                return;
            }

            if (_btn.Dispatcher.CheckAccess() == false)
            {
                object[] arrParams = new object[2] { _btn, _fEnabled };
                DelegateSetButtonIsEnabled d = new DelegateSetButtonIsEnabled(SetButtonIsEnabled);
                _btn.Dispatcher.Invoke(d, arrParams);
                return;
            }

            _btn.IsEnabled = _fEnabled;
        }

        private void OnBtnCopyListToClipboard_Click(object sender, RoutedEventArgs e)
        {
            CSHelper.CopyTextToClipboard(GetListOfDevicesToBeCommissionedText());
        }

        private void OnBtnContinue_Click(object sender, RoutedEventArgs e)
        {
            FireEventBtnContinueClick(e);
        }

        private void OnBtnClose_Click(object sender, RoutedEventArgs e)
        {
            FireEventBtnCloseClick(e);
        }

        private void FireEventBtnContinueClick(RoutedEventArgs _eventArgs)
        {
            // With no subscribers this does nothing. The original routed args are passed on
            // unchanged.
            BtnContinueClick?.Invoke(this, _eventArgs);
        }

        private void FireEventBtnCloseClick(RoutedEventArgs _eventArgs)
        {
            BtnCloseClick?.Invoke(this, _eventArgs);
        }
    }
}
