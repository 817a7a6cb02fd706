/*
 * Turns a tree nesting level into a left margin: the level times an indent width, which is 19 by
 * default or the converter parameter when one is given.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Dratalix.CS.Controls
{
    [ValueConversion(typeof(int), typeof(Thickness), ParameterType = typeof(double))]
    public class LevelToIndentConverter : IValueConverter
    {
        private const double dINDENT_SIZE = 19.0;

        public object Convert(object _o, Type _type, object _parameter, System.Globalization.CultureInfo _culture)
        {
            double dIndentSize = dINDENT_SIZE;

            if (_parameter != null)
            {
                // If parsing fails, TryParse sets dIndentSize to 0, so a non-numeric parameter
                // gives no indentation rather than the default; parsing uses the current culture.
                // Example: level 2 with no parameter gives Thickness(38,0,0,0), and level 3 with
                // parameter "10" gives a left margin of 30.
                double.TryParse(_parameter.ToString(), out dIndentSize);
            }

            // _o = Level
            return new Thickness((int)_o * dIndentSize, 0, 0, 0);
        }

        public object ConvertBack(object _o, Type _type, object _parameter, System.Globalization.CultureInfo _culture)
        {
            // The conversion is one-way; any binding that tries to write back gets
            // NotSupportedException.
            throw new NotSupportedException();
        }
    }
}
