/*
 * Multi-binding converter that picks between two styles. values[0] is an expanded flag, values[1]
 * the normal style and values[2] the rotated style; the rotated style is returned only when the
 * flag is exactly true.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Dratalix.CS.Controls
{
    public class NormalToRotationStyleConverter : IMultiValueConverter
    {
        public object Convert(Object[] values, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // A non-Boolean or unset value becomes null here and falls through to the normal
            // style. A values array with fewer than three entries throws IndexOutOfRangeException.
            Boolean? fIsExpanded = values[0] as Boolean?;
            Style normalImageStyle = values[1] as Style;
            Style rotatedImageStyle = values[2] as Style;

            if (fIsExpanded != null && fIsExpanded == true)
            {
                return rotatedImageStyle;
            }

            return normalImageStyle;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
