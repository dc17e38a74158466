/*
 * Converts between an access-level string and a bool for WPF bindings: any text containing
 * "Editable" becomes true, and converting back gives "Editable" for true or "ReadOnly" for false.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ASKAdminLib.AccessLevel
{
    [ValueConversion(typeof(String), typeof(bool))]
    public class AccessElementConverter : IValueConverter
    {
        public object Convert(object value, Type myTargetType, object param, CultureInfo culture)
        {
            bool pOptionEditable = false;
            // ToString is called without a null check, and the test is a case-sensitive substring
            // match, so "NotEditable" also gives true.
            if (value.ToString().Contains("Editable"))
            {
                pOptionEditable = true;
            }

            return pOptionEditable;
        }
        public object ConvertBack(object value, Type myTargetType, object param, CultureInfo culture)
        {
            string pOptionAccessLevel = string.Empty;
            if ((bool)value)
            {
                pOptionAccessLevel = "Editable";
            }
            else
            {
                pOptionAccessLevel = "ReadOnly";
            }
            return pOptionAccessLevel;
        }
    }
}
