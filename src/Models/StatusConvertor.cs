/*
 * Turns a bool binding value into a localized success or failure text; converting back always
 * yields an empty string.
 */
using HP.SupportFramework.Localization;
using System;
using System.Windows.Data;

namespace NorlaFen.Models
{
    public class StatusConvertor : IValueConverter
    {
        /// <summary>
        /// The value must be a boxed bool; null or any other type fails the cast.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Translations.Instance.GetTranslationFromKey((bool)value ? "NC_Actions_SuccessDesc" : "NC_Actions_FailedDesc");
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "";
        }
    }
}
