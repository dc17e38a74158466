/*
 * Maps an access-level selection index to a WPF Visibility, so the bound element is shown only
 * when Limited is selected. The bound value must be a boxed int. Null, any other type, and any int
 * outside the enum's three values all yield Collapsed. Conversion is one-way, and ConvertBack
 * returns null.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ASKAdminLib.AccessLevel
{
    public class AccessLevelOptionsVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type myTargetType, object param, CultureInfo culture)
        {
            Visibility pVisibilityVal = Visibility.Collapsed;
            // The type test keeps null and non-int values away from the cast, so they keep the
            // Collapsed default.
            if (value is int)
            {
                switch ((AccessLevelSelectionIndex)(int)value)
                {
                    case AccessLevelSelectionIndex.Unlimited:
                    case AccessLevelSelectionIndex.UnlimitedNoWriteProted:
                        pVisibilityVal = Visibility.Collapsed;
                        break;
                    case AccessLevelSelectionIndex.Limited:
                        pVisibilityVal = Visibility.Visible;
                        break;
                    // Ints such as 3 or -1 land here and stay Collapsed.
                    default:
                        break;
                }
            }
            return pVisibilityVal;
        }
        public object ConvertBack(object value, Type myTargetType, object param, CultureInfo culture)
        {
            return null;
        }
    }
}
