/*
 * Shows the information before an update starts: an image, a titled list of devices to be
 * commissioned that can be copied to the clipboard, and Start update and Close buttons whose
 * clicks are raised as events. Callers fill it with UpdateView and then call UpdateButtons with
 * the same downdate flag, because the copy button's state is read from the list text that
 * UpdateView wrote. The device-list warning and the downdate warning are shown and hidden
 * separately but share one image panel. Button enabling goes through the dispatcher, so it can run
 * from another thread.
 */
using Dratalix.CS.ServiceApp.Properties;
using System.Windows;
using System.Windows.Controls;

namespace Dratalix.CS.ServiceApp.Controls
{
    public partial class PreUpdateInfoView : UserControl
    {
        public event System.EventHandler<RoutedEventArgs>   BtnStartUpdateClick;
        public event System.EventHandler<RoutedEventArgs>   BtnCloseClick;

        private delegate void DelegateSetButtonIsEnabled(Button _btn, bool _fEnabled);


        public PreUpdateInfoView()
        {
            InitializeComponent();

            InitControls();
        }

        public void Init()
        {
        }

        private void InitControls()
        {
            // Starts with the image panel and the device list hidden; ShowPreUpdateInfoViewWarning
            // brings them in.
            HidePreUpdateInfoViewWarning();

            this.btnCopyListToClipboard.Click   += OnBtnCopyListToClipboard_Click;
            this.btnStartUpdate.Click           += OnBtnStartUpdate_Click;
            this.btnClose.Click                 += OnBtnClose_Click;
        }

        public void EnableBtnStartUpdate(bool _fEnabled)
        {
            this.btnStartUpdate.IsEnabled       = _fEnabled;
        }

        public Border GetView()
        {
            return (this.bdrPreUpdateInfoView);
        }

        public void Hide()
        {
            GetView().Visibility = Visibility.Hidden;
        }

        public Button GetBtnStartUpdate()
        {
            return this.btnStartUpdate;
        }

        public Button GetBtnClose()
        {
            return this.btnClose;
        }

        /// <summary>
        /// Also hides the shared image panel, even while the device-list warning is shown. Calling
        /// ShowPreUpdateInfoViewWarning afterwards restores the image.
        /// </summary>
        public void HidePreUpdateInfoViewDowndateWarning()
        {
            this.spPreUpdateInfoImage.Visibility    = Visibility.Hidden;
            this.spDowndateWarning.Visibility       = Visibility.Hidden;
        }

        public void ShowPreUpdateInfoViewDowndateWarning()
        {
            this.spPreUpdateInfoImage.Visibility    = Visibility.Visible;
            this.spDowndateWarning.Visibility       = Visibility.Visible;
        }

        public void HidePreUpdateInfoViewWarning()
        {
            this.spPreUpdateInfoImage.Visibility                    = Visibility.Hidden;
            this.gridListOfDevicesToBeCommissioned.Visibility       = Visibility.Hidden;
        }

        public void ShowPreUpdateInfoViewWarning()
        {
            this.spPreUpdateInfoImage.Visibility                    = Visibility.Visible;
            this.gridListOfDevicesToBeCommissioned.Visibility       = Visibility.Visible;
        }

        /// <summary>
        /// Keeps the current image when the key is null or empty, or when the resource is not a
        /// Viewbox.
        /// </summary>
        private void SetImage(string _sImageResource)
        {
            if (!string.IsNullOrEmpty(_sImageResource))
            {
                Viewbox vb = FindResource(_sImageResource) as Viewbox;
                if (vb != null)
                {
                    this.ccImage.Content   = vb;
                }
            }
        }

        /// <summary>
        /// The downdate flag picks both the image and the list title. False gives ImgAchtung with
        /// the update-only title; true gives ImgAchtung2 with the downdate title. The list text
        /// replaces the previous one, and the buttons are not touched here.
        /// </summary>
        public void UpdateView(string _sListOfDevicesToBeCommissionedText, bool _fIsDowndate)
        {
            string sImageResource = "ImgAchtung";
            if (_fIsDowndate)
            {
                sImageResource = "ImgAchtung2";
            }

            SetImage(sImageResource);

            string sTbListOfDevicesToBeCommissionedText = Properties.Resources.sTbListOfDevicesToBeCommissionedUpdateOnly;
            if (_fIsDowndate)
            {
                sTbListOfDevicesToBeCommissionedText    = Properties.Resources.sTbListOfDevicesToBeCommissionedProgPhysAddressDowndate;
            }

            tbTitleListOfDevicesToBeCommissioned.Text   = sTbListOfDevicesToBeCommissionedText;
            SetListOfDevicesToBeCommissionedText(_sListOfDevicesToBeCommissionedText);
        }

        private string GetListOfDevicesToBeCommissionedText()
        {
            return this.tbListOfDevicesToBeCommissioned.Text ?? string.Empty;
        }

        /// <summary>
        /// True only when the text is non-null and has length 0. Whenever this returns false,
        /// UpdateButtons enables the copy button.
        /// </summary>
        private bool IsListOfDevicesToBeCommissionedEmpty()
        {
            return this.tbListOfDevicesToBeCommissioned.Text != null && (GetListOfDevicesToBeCommissionedText().Length <= 0);
        }

        private void SetListOfDevicesToBeCommissionedText(string _sListOfDevicesToBeCommissionedText)
        {
            this.tbListOfDevicesToBeCommissioned.Text   = _sListOfDevicesToBeCommissionedText;
        }


        /// <summary>
        /// Content is reset to the start-now text on every call before the downdate prefix is
        /// added, so repeated calls do not stack it. For example, two calls with true still give
        /// one prefix followed by the start-now text.
        /// </summary>
        public void UpdateButtons(bool _fIsDowndate)
        {
            SetButtonIsEnabled(this.btnCopyListToClipboard, !IsListOfDevicesToBeCommissionedEmpty());

            this.btnStartUpdate.Content     = Properties.Resources.sBtnStartUpdateNow;
            if (_fIsDowndate)
            {
                this.btnStartUpdate.Content = Properties.Resources.sBtnStartExtensionForDowndate + this.btnStartUpdate.Content?.ToString();
            }
        }

        /// <summary>
        /// Sets IsEnabled on the thread that owns the button. From another thread it calls itself
        /// again synchronously through the button's dispatcher, because WPF controls throw when
        /// changed from a foreign thread. A null button is ignored.
        /// </summary>
        private void SetButtonIsEnabled(Button _btn, bool _fEnabled)
        {
            if (_btn == null)
            {
                return;
            }

            if (!_btn.Dispatcher.CheckAccess())
            {
                object[] oArgs = new object[] { _btn, _fEnabled };
                DelegateSetButtonIsEnabled del = new DelegateSetButtonIsEnabled(SetButtonIsEnabled);
                _btn.Dispatcher.Invoke(del, oArgs);
            }
            else
            {
                _btn.IsEnabled  = _fEnabled;
            }
        }

        /// <summary>
        /// Copies the list exactly as currently shown, or an empty string when the text is null.
        /// </summary>
        private void OnBtnCopyListToClipboard_Click(object sender, RoutedEventArgs e)
        {
            CSHelper.CopyTextToClipboard(GetListOfDevicesToBeCommissionedText());
        }

        private void OnBtnStartUpdate_Click(object sender, RoutedEventArgs e)
        {
            FireEventBtnStartUpdateClick(e);
        }

        private void OnBtnClose_Click(object sender, RoutedEventArgs e)
        {
            FireEventBtnCloseClick(e);
        }

        private void FireEventBtnStartUpdateClick(RoutedEventArgs _eventArgs)
        {
            BtnStartUpdateClick?.Invoke(this, _eventArgs);
        }

        private void FireEventBtnCloseClick(RoutedEventArgs _eventArgs)
        {
            BtnCloseClick?.Invoke(this, _eventArgs);
        }
    }
}
