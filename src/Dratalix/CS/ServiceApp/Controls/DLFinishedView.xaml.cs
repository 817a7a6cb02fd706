/*
 * Shows the final outcome of a download run as an image and a hint text, and passes Continue and
 * Close clicks on as events raised by the view. Init must supply a device manager before
 * UpdateView is called. UpdateView picks an image resource and a hint from the ready state and the
 * failed-device count. It then reads the cached selected devices from the device manager to decide
 * whether Continue is enabled, and routes that change through the button's dispatcher so it can be
 * called from another thread.
 */
using Dratalix.CS.ServiceApp.Properties;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Dratalix.CS.ServiceApp.Controls
{
    public partial class DLFinishedView : UserControl
    {
        private ILogger     m_log           = null;
        /// <summary>
        /// Source of the cached selected devices. It stays null until Init, and UpdateView throws
        /// while it is null.
        /// </summary>
        private IDeviceManager  m_deviceManager     = null;


        private delegate void DelegateSetButtonIsEnabled(Button _btn, bool _fEnabled); 


        // public methods ---------------------------------------------------------

        public event EventHandler<RoutedEventArgs> BtnContinueClick;
        public event EventHandler<RoutedEventArgs> BtnCloseClick;


        public DLFinishedView()
        {
            InitializeComponent();

            // Click handlers are wired once here, so both events are raised even before Init has
            // been called.
            InitControls();
        }


        /// <summary>
        /// Must run before UpdateView. Only the device manager is required: a null one throws
        /// ArgumentNullException before either field is written.
        /// </summary>
        public void Init(ILogger _log, IDeviceManager _deviceManager)
        {
            if (_deviceManager == null)
            {
                throw new ArgumentNullException(string.Format("Argument is not valid. ['{0}' must not be 'null']", nameof(_deviceManager)));
            }

            m_log           = _log;
            m_deviceManager = _deviceManager;
        }
        // private methods --------------------------------------------------------

        private void InitControls()
        {
            btnContinue.Click   += OnBtnContinue_Click;
            btnClose.Click      += OnBtnClose_Click;
        }


        // public methods ---------------------------------------------------------

        public Border GetView()
        {
            return (this.bdrDLFinishedView);
        }

        public void Hide()
        {
            GetView().Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Updates image and hint independently. A null or empty key, or a resource that is not a
        /// Viewbox, keeps the current image. A null hint keeps the current text, while an empty
        /// string clears it.
        /// </summary>
        private void SetDLFinishedState(string _sImageResourceState, string _sHintState)
        {
            if (!string.IsNullOrEmpty(_sImageResourceState))
            {
                Viewbox vb = FindResource(_sImageResourceState)     as Viewbox;
                if (vb != null)
                {
                    this.ccImageDownloadState.Content   = vb;
                }
            }

            if (_sHintState != null)
            {
                this.lbHintDLFinished.Content   = _sHintState;
            }
        }


        public void UpdateView(int _nCountSuccessfullDevices, int _nCountFailedDevices, EnumDLReadyState _eDLReadyState)
        {
            // Enforces the call order: without a prior Init the view cannot look up the selected
            // devices.
            if (m_deviceManager == null)
            {
                throw new InvalidOperationException(string.Format("Incorrect function call. ['{0}' is 'null', but it must be initialized before]", nameof(m_deviceManager)));
            }


            switch (_eDLReadyState)
            {
                case EnumDLReadyState.DownloadOK:

                    // A download reported as OK still shows the error image and hint if any device
                    // failed. For example, 3 succeeded and 1 failed gives ImgFehler with
                    // sLbHintDownloadError, while 4 and 0 gives ImgDLOkUpdateOffen with
                    // sLbHintDownloadOk.
                    if (_nCountFailedDevices > 0)
                    {
                        SetDLFinishedState("ImgFehler", Properties.Resources.sLbHintDownloadError);
                    }
                    else
                    {
                        SetDLFinishedState("ImgDLOkUpdateOffen", Properties.Resources.sLbHintDownloadOk);
                    }

                    break;


                case EnumDLReadyState.DownloadError:

                    SetDLFinishedState("ImgFehler", Properties.Resources.sLbHintDownloadError);

                    break;


                case EnumDLReadyState.DownloadCancel:

                    SetDLFinishedState("ImgAchtung", Properties.Resources.sLbHintDownloadCanceled);

                    break;


                // Unknown and any unlisted value only log an error, so image and hint keep
                // whatever an earlier call set; the Continue button below is still refreshed.
                case EnumDLReadyState.Unknown:

                    m_log.Error(@"Unknown EnumDLReadyState");

                    break;


                default:

                    m_log.Error(@"Invalid EnumDLReadyState");

                    break;
            }


            List<ICSDevice> lstDeviceListSelected = new List <ICSDevice>();
            // The device manager fills the empty list, passed by reference, with the selected
            // devices from its cache.
            m_deviceManager.GetSelectedDevicesFromCache(ref lstDeviceListSelected);

            // Continue is enabled only while at least one selected device is still in the
            // error state (dsError); with no selected devices it stays disabled.
            bool fHasSelectedDeviceDownloadErrors = CSDeviceManager.HasDevice(lstDeviceListSelected, null, EnumDeviceState.dsError);
            SetButtonIsEnabled(btnContinue, fHasSelectedDeviceDownloadErrors);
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
            BtnContinueClick?.Invoke(this, _eventArgs);
        }

        private void FireEventBtnCloseClick(RoutedEventArgs _eventArgs)
        {
            BtnCloseClick?.Invoke(this, _eventArgs);
        }

        /// <summary>
        /// Sets IsEnabled on the thread that owns the button. When called from another thread, it
        /// calls itself again synchronously through the button's dispatcher, where CheckAccess then
        /// succeeds; WPF controls throw when changed from a thread that does not own them. A null
        /// button is ignored.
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
    }
}
