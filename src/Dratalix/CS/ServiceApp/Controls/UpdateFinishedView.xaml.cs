/*
 * Shows the result of an update-style run: a state icon with a hint text, a titled list of devices
 * still to be commissioned, a button that copies that list to the clipboard, and a close button
 * raised as BtnCloseClick. The two shorter UpdateView overloads forward to the full one with a
 * failed-device count of -1 and no downdate, so an OK state passed through them shows the canceled
 * icon and hints. The full overload picks the icon and a set of hints from the state and count,
 * chooses one hint by the action flags, then sets the list title and text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace Dratalix.CS.ServiceApp.Controls
{
	public partial class UpdateFinishedView : UserControl
	{
		/// <summary>
		/// Lets SetButtonIsEnabled re-invoke itself through the button's Dispatcher when it is
		/// called off that button's thread.
		/// </summary>
		private delegate void DelegateSetButtonIsEnabled(Button _btn, bool _fEnabled);



		#region Constructor
		public UpdateFinishedView()
		{
			InitializeComponent();

			InitControls();
		}

		/// <summary>
		/// The logger is used only for Unknown or undefined states, so Init must be called before
		/// UpdateView receives one of those.
		/// </summary>
		public void Init(ILogger _log)
		{
			m_log = _log;
		}
		#endregion



		#region Properties
		private ILogger m_log;
		#endregion



		public event EventHandler<RoutedEventArgs> BtnCloseClick;
		private void InitControls()
		{
			btnCopyListToClipboard.Click += new RoutedEventHandler(OnBtnCopyListToClipboard_Click);
			btnClose.Click += new RoutedEventHandler(OnBtnClose_Click);
		}

		/// <summary>
		/// Sets IsEnabled directly, without the dispatcher check that SetButtonIsEnabled makes, so
		/// it must be called on the UI thread.
		/// </summary>
		public void EnableBtnClose(bool _fEnabled)
		{
			btnClose.IsEnabled = _fEnabled;
		}

		public Border GetView()
		{
			return bdrUpdateFinishedView;
		}

		public void Hide()
		{
			GetView().Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// An empty image name, or a resource that is not a Viewbox, keeps the current icon, and
		/// FindResource throws if the key is not found. A null hint keeps the label text, while an
		/// empty hint clears it.
		/// </summary>
		private void SetUpdateFinishedState(string _sImageResourceState, string _sHintState)
		{
			// Update-Status einstellen (Icon und Hinweis-Label)
			if (!string.IsNullOrEmpty(_sImageResourceState))
			{
				if (FindResource(_sImageResourceState) is Viewbox viewResImgUpdateState)
				{
					ccImageUpdateState.Content = viewResImgUpdateState;
				}
			}
			if (_sHintState != null)
			{
				lbHintUpdateFinished.Content = _sHintState;
			}
		}

		public void UpdateView(EnumFinishedState _eFinishedState, bool _fDoResetToFactorySettings = false,
			bool _fRestartDevices = false, bool _fUnloadDevices = false)
		{
			UpdateView(-1, string.Empty, false, _eFinishedState, _fDoResetToFactorySettings, _fRestartDevices, _fUnloadDevices);
		}

		public void UpdateView(string _sListOfDevicesToBeCommissionedText, EnumFinishedState _eFinishedState,
			bool _fDoResetToFactorySettings = false, bool _fRestartDevices = false, bool _fUnloadDevices = false)
		{
			UpdateView(-1, _sListOfDevicesToBeCommissionedText, false, _eFinishedState, _fDoResetToFactorySettings,
				_fRestartDevices, _fUnloadDevices);
		}

		/// <summary>
		/// Example: OK with 2 failed devices and _fRestartDevices true shows ImgFehler with the
		/// restart-devices error hint; with 0 failed devices it shows ImgOK and the restart-devices
		/// OK hint.
		/// </summary>
		public void UpdateView(int _nCountFailedDevices, string _sListOfDevicesToBeCommissionedText, bool _fIsDowndate,
			EnumFinishedState _eFinishedState, bool _fDoResetToFactorySettings = false, bool _fRestartDevices = false,
			bool _fUnloadDevices = false)
		{
			string sImageResourceState = string.Empty;
			string sHintStateUpdate = string.Empty;
			string sHintStateResetToFactorySettings = string.Empty;
			string sHintStateRestartDevices = string.Empty;
			string sHintStateUnloadDevices = string.Empty;
			switch (_eFinishedState)
			{
				case EnumFinishedState.OK:
					// The -1 passed by the shorter overloads lands here.
					if (_nCountFailedDevices < 0)
					{
						// Es wurden keine Geräte geupdatet, da der Update-Vorgang abgebrochen wurde
						// und _nCountFailedDevices nicht explizit gesetzt wurde.
						sImageResourceState = "ImgAchtung";
						sHintStateUpdate = Properties.Resources.sLbHintUpdateCanceled;
						sHintStateResetToFactorySettings = Properties.Resources.sLbHintResetToFactorySettingsCanceled;
						sHintStateRestartDevices = Properties.Resources.sLbHintRestartDevicesCanceled;
						sHintStateUnloadDevices = Properties.Resources.sLbHintUnloadDevicesCanceled;
					}
					else if (_nCountFailedDevices > 0)
					{
						// Es wurden Geräte geupdatet, aber bei der Aktion sind Fehler aufgetreten und daher nicht alle
						// Geräte geupdatet worden, d.h. es steht ein weiterer Update-Vorgang an
						sImageResourceState = "ImgFehler";
						sHintStateUpdate = Properties.Resources.sLbHintUpdateFinishedError;
						sHintStateResetToFactorySettings = Properties.Resources.sLbHintResetToFactorySettingsFinishedError;
						sHintStateRestartDevices = Properties.Resources.sLbHintRestartDevicesFinishedError;
						sHintStateUnloadDevices = Properties.Resources.sLbHintUnloadDevicesFinishedError;
					}
					else if (_nCountFailedDevices == 0)
					{
						// Es wurden Geräte geupdatet, und bei der Aktion sind keine Fehler aufgetreten
						sImageResourceState = "ImgOK";
						sHintStateUpdate = Properties.Resources.sLbHintUpdateFinishedOk;
						sHintStateResetToFactorySettings = Properties.Resources.sLbHintResetToFactorySettingsFinishedOk;
						sHintStateRestartDevices = Properties.Resources.sLbHintRestartDevicesFinishedOk;
						sHintStateUnloadDevices = Properties.Resources.sLbHintUnloadDevicesFinishedOk;

					}
					break;

				case EnumFinishedState.Error:
					// Es wurden keine Geräte geupdatet, da ein Fehler aufgetreten ist
					sImageResourceState = "ImgFehler";
					sHintStateUpdate = Properties.Resources.sLbHintUpdateFinishedError;
					sHintStateResetToFactorySettings = Properties.Resources.sLbHintResetToFactorySettingsFinishedError;
					sHintStateRestartDevices = Properties.Resources.sLbHintRestartDevicesFinishedError;
					sHintStateUnloadDevices = Properties.Resources.sLbHintUnloadDevicesFinishedError;
					break;

				case EnumFinishedState.Canceled:
					// Es wurden keine Geräte geupdatet, da der Benutzer den Update-Vorgang abgebrochen hat
					sImageResourceState = "ImgAchtung";
					sHintStateUpdate = Properties.Resources.sLbHintUpdateCanceled;
					sHintStateResetToFactorySettings = Properties.Resources.sLbHintResetToFactorySettingsCanceled;
					sHintStateRestartDevices = Properties.Resources.sLbHintRestartDevicesCanceled;
					sHintStateUnloadDevices = Properties.Resources.sLbHintUnloadDevicesCanceled;
					break;

				// Leaves the image name and hints empty, so the icon stays unchanged and the hint
				// label is cleared.
				case EnumFinishedState.Unknown:
					m_log.Error("Unknown EnumFinishedState");
					break;

				default:
					m_log.Error("Invalid EnumFinishedState");
					break;
			}

			// Priority is reset to factory settings, then restart, then unload; otherwise the
			// plain update hint is used.
			string sHintState = sHintStateUpdate;
			if (_fDoResetToFactorySettings)
			{
				sHintState = sHintStateResetToFactorySettings;
			}
			else if (_fRestartDevices)
			{
				sHintState = sHintStateRestartDevices;
			}
			else if (_fUnloadDevices)
			{
				sHintState = sHintStateUnloadDevices;
			}

			SetUpdateFinishedState(sImageResourceState, sHintState);

			// Title priority is downdate, then reset to factory settings; restart and unload keep
			// the plain update title.
			string sListOfDevicesTitle = Properties.Resources.sTbListOfDevicesToBeCommissionedUpdateOnlyUpdateFinished;
			if (_fIsDowndate)
			{
				sListOfDevicesTitle = Properties.Resources.sTbListOfDevicesToBeCommissionedProgPhysAddressDowndateFinished;
			}
			else if (_fDoResetToFactorySettings)
			{
				sListOfDevicesTitle = Properties.Resources.sTbListOfDevicesToBeCommissionedResetToFactorySettingsUpdateFinished;
			}

			tbTitleListOfDevicesToBeCommissioned.Text = sListOfDevicesTitle;
			SetListOfDevicesToBeCommissionedText(_sListOfDevicesToBeCommissionedText);
			// The list text must not be null, since Length is read; an empty list disables the
			// copy button.
			SetButtonIsEnabled(btnCopyListToClipboard, _sListOfDevicesToBeCommissionedText.Length > 0);
		}

		private string GetListOfDevicesToBeCommissionedText()
		{
			// Ensures the clipboard helper always receives a string.
			if (tbListOfDevicesToBeCommissioned.Text == null)
			{
				return string.Empty;
			}
			return tbListOfDevicesToBeCommissioned.Text;
		}

		private void SetButtonIsEnabled(Button _btn, bool _fEnabled)
		{
			if (_btn == null)
			{
				return;
			}

			// Off the UI thread, the call is marshalled with a synchronous Dispatcher.Invoke,
			// which blocks until the button has been updated.
			if (!_btn.Dispatcher.CheckAccess())
			{
				object[] args = { _btn, _fEnabled };
				var delegateSetButtonIsEnabled = new DelegateSetButtonIsEnabled(SetButtonIsEnabled);
				_btn.Dispatcher.Invoke(delegateSetButtonIsEnabled, args);
			}
			else
			{
				_btn.IsEnabled = _fEnabled;
			}
		}

		private void SetListOfDevicesToBeCommissionedText(string _sListOfDevicesToBeCommissionedText)
		{
			tbListOfDevicesToBeCommissioned.Text = _sListOfDevicesToBeCommissionedText;
		}

		private void OnBtnCopyListToClipboard_Click(object sender, RoutedEventArgs e)
		{
			CSHelper.CopyTextToClipboard(GetListOfDevicesToBeCommissionedText());
		}

		private void OnBtnClose_Click(object sender, RoutedEventArgs e)
		{
			FireEventBtnCloseClick(e);
		}



		private void FireEventBtnCloseClick(RoutedEventArgs _eventArgs)
		{
			BtnCloseClick?.Invoke(this, _eventArgs);
		}
	}
}
