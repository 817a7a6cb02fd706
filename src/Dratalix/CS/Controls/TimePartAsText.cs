using System;
using System.Globalization;
using System.Windows.Data;


namespace Dratalix.CS.Controls
{
    /// <summary>
    /// This converts between an int time part and its two-digit text. The ConverterParameter
    /// ("Hours", "Minutes" or "Seconds") selects the upper bound.
    /// </summary>
    public class TimePartAsText : IValueConverter
    {
        private const string sFORMAT_TIME = "{0:00}";
        private const string sDEFAULT_TIME_FOR_EMPTY_TEXT_BOX = "00";


        /// <summary>
        /// Converts source values to a value for the binding target.
        /// The data binding engine calls this method when it propagates the value from the binding source to the binding target.
        /// </summary>
        /// <param name="value">The time value to produce. Can be a value like 11, 7</param>
        /// <param name="targetType">Type of the target property.</param>
        /// <param name="parameter">Format: "Hours", "Minutes", or "Seconds"</param>
        /// <param name="culture">The language produce; not used.</param>
        /// <returns>
        /// A value, like a System.String or System.Int32.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value is shown as "00".
            string sFormated = sDEFAULT_TIME_FOR_EMPTY_TEXT_BOX;

            if (value != null)
            {
                // The parameter must be a string and the value an int, otherwise the casts throw.
                string sTimePart = (string)parameter;
                int nTime = (int)value;

                #region Min/Max value check

                // Only the upper bound is clamped here. A negative value is shown as it is, for
                // example -5 becomes "-05".
                if ("Hours".Equals(sTimePart))
                {
                    if (nTime > TimeControl.nMAX_HOURS)
                    {
                        nTime = TimeControl.nMAX_HOURS;
                    }
                }
                else if ("Minutes".Equals(sTimePart))
                {
                    if (nTime > TimeControl.nMAX_MINUTES)
                    {
                        nTime = TimeControl.nMAX_MINUTES;
                    }
                }
                else if ("Seconds".Equals(sTimePart))
                {
                    if (nTime > TimeControl.nMAX_SECONDS)
                    {
                        nTime = TimeControl.nMAX_SECONDS;
                    }
                }

                #endregion

                // The format pads to two digits: 7 gives "07" and 23 stays "23".
                sFormated = string.Format(sFORMAT_TIME, nTime);
            }

            return sFormated;
        }


        /// <summary>
        /// Converts a value. 
        /// That method is called, when the user changes the value content in the control.
        /// </summary>
        /// <param name="value">The can be a System.String like '00', '9' etc.</param>
        /// <param name="targetType">The type of the binding source property.</param>
        /// <param name="parameter">Format: "Hours", "Minutes", or "Seconds"</param>
        /// <param name="culture">The culture; not used.</param>
        /// <returns>A converted value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int nTime = 0;

            if (value != null)
            {
                string sTimePart = (string)parameter;	// Format: "Hours", "Minutes", or "Seconds"
                string sText = (string)value;           // "00 - 99"

                #region Convert string to number

                int nTextAsNumber;
                try
                {
                    // Text that is not a number falls back to 0. An empty box, for example, gives
                    // 0 through the catch.
                    nTextAsNumber = System.Convert.ToInt32(sText);
                }
                catch
                {
                    nTextAsNumber = 0;
                }

                #endregion

                #region Min/Max check

                // Both bounds are clamped: "99" for Hours becomes 23, and "75" for Minutes becomes
                // 59. An unknown parameter leaves the number unclamped.
                if ("Hours".Equals(sTimePart))
                {
                    if (nTextAsNumber < 0)
                    {
                        nTextAsNumber = 0;
                    }
                    else if (nTextAsNumber > TimeControl.nMAX_HOURS)
                    {
                        nTextAsNumber = TimeControl.nMAX_HOURS;
                    }
                }
                else if ("Minutes".Equals(sTimePart))
                {
                    if (nTextAsNumber < 0)
                    {
                        nTextAsNumber = 0;
                    }
                    else if (nTextAsNumber > TimeControl.nMAX_MINUTES)
                    {
                        nTextAsNumber = TimeControl.nMAX_MINUTES;
                    }
                }
                else if ("Seconds".Equals(sTimePart))
                {
                    if (nTextAsNumber < 0)
                    {
                        nTextAsNumber = 0;
                    }
                    else if (nTextAsNumber > TimeControl.nMAX_SECONDS)
                    {
                        nTextAsNumber = TimeControl.nMAX_SECONDS;
                    }
                }

                #endregion

                nTime = nTextAsNumber;
            }

            // A boxed int is always returned, and 0 when the text is null.
            return nTime;
        }
    }
}
