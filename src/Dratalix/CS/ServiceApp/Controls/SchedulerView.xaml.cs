/*
 * Displays a scheduled download's date and time, its duration and device progress, and re-raises
 * its cancel and start buttons as events for the owner. The constructor runs InitControls, which
 * calls Init first, so the control starts hidden with a blank date, zero duration and empty
 * progress. Init can be called again later to reset it the same way.
 */
using Dratalix.CS.ServiceApp.Helper;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Dratalix.CS.ServiceApp.Controls
{
	public partial class SchedulerView : UserControl
	{
		#region Constructor
		public SchedulerView()
		{
			InitializeComponent();

			InitControls();
		}

		/// <summary>
		/// Resets all shown values and hides the view.
		/// </summary>
		public void Init()
		{
			Hide();

			SetSchedulerDateTimeText(null);
			// Zero ticks still goes through the duration formatter, so the field shows a formatted
			// zero rather than staying blank.
			SetDurationValue(new TimeSpan(0));
			SetProgressDevicesValue(string.Empty);
		}
		#endregion



		public event EventHandler<RoutedEventArgs> BtnCancelClick;
		public event EventHandler<RoutedEventArgs> BtnStartDLClick;

		private void InitControls()
		{
			Init();

			btnCancel.Click += new RoutedEventHandler(OnBtnCancel_Click);
			btnStartDL.Click += new RoutedEventHandler(OnBtnStartDL_Click);

			ucInfoBlock.Init(Properties.Resources.sFormatTbHinweisFortschritt2, "Zenvidex Service App");
		}

		public Border GetView()
		{
			return bdrSchedulerView;
		}

		public void Hide()
		{
			GetView().Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Null clears the text; otherwise the short date and short time of the current culture
		/// fill the first and second arguments of the format resource.
		/// </summary>
		public void SetSchedulerDateTimeText(DateTime? _dtnScheduler)
		{
			string sSchedulerDateTimeText = string.Empty;

			if (_dtnScheduler.HasValue)
			{
				sSchedulerDateTimeText = string.Format(Properties.Resources.sFormatSchedulerDateTime,
					_dtnScheduler.Value.ToShortDateString(), _dtnScheduler.Value.ToShortTimeString());
			}

			tbSchedulerDateTimeValue.Text = sSchedulerDateTimeText;
		}

		public void SetDurationValue(TimeSpan _tsDuration)
		{
			SetDurationValue(tbDurationValue, _tsDuration);
		}

		private void SetDurationValue(TextBlock _tbDurationValue, TimeSpan _tsDuration)
		{
			_tbDurationValue.Text = HelperViews.GenerateTimeDurationString(_tsDuration, EnumTimeDurationUnit.Minutes);
		}

		public void SetProgressDevicesValue(string _sProgressDevicesValue)
		{
			tbProgressDevicesValue.Text = _sProgressDevicesValue;
		}

		private void OnBtnCancel_Click(object sender, RoutedEventArgs e)
		{
			FireEventBtnCancelClick(e);
		}

		private void OnBtnStartDL_Click(object sender, RoutedEventArgs e)
		{
			FireEventBtnStartDLClick(e);
		}



		private void FireEventBtnCancelClick(RoutedEventArgs _eventArgs)
		{
			// With no subscribers, the null-conditional invoke does nothing.
			BtnCancelClick?.Invoke(this, _eventArgs);
		}

		private void FireEventBtnStartDLClick(RoutedEventArgs _eventArgs)
		{
			BtnStartDLClick?.Invoke(this, _eventArgs);
		}
	}
}
