using System;

using Dratalix.CS.ServiceApp.Properties;

namespace Dratalix.CS.ServiceApp.Helper
{
	/// <summary>
	/// Text helpers shared by the views.
	/// </summary>
	public static class HelperViews
	{
		#region Constants

		private const string sFORMAT_TIME_DURATION = "{0} {1}";

		#endregion

		#region Public Methods

		/// <summary>
		/// Duration in whole units, rounded up, e.g. 4 min 10 s in minutes gives "5 " + sMinutes.
		/// Negative durations give 0.
		/// </summary>
		/// <param name="_tsDuration">Duration to be shown.</param>
		/// <param name="_eUnit">Unit of the text.</param>
		public static string GenerateTimeDurationString(TimeSpan _tsDuration, EnumTimeDurationUnit _eUnit)
		{
			double dValue;
			string sUnit;
			switch (_eUnit)
			{
				case EnumTimeDurationUnit.Seconds:
					dValue = _tsDuration.TotalSeconds;
					sUnit = Resources.sSeconds;
					break;
				case EnumTimeDurationUnit.Hours:
					dValue = _tsDuration.TotalHours;
					sUnit = Resources.sHours;
					break;
				case EnumTimeDurationUnit.Minutes:
				default:
					dValue = _tsDuration.TotalMinutes;
					sUnit = Resources.sMinutes;
					break;
			}

			long lValue = (long)Math.Ceiling(Math.Max(0, dValue));
			return string.Format(sFORMAT_TIME_DURATION, lValue, sUnit);
		}

		#endregion
	}
}
