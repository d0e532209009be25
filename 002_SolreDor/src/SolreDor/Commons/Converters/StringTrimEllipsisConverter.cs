using System;
using System.Globalization;
using System.Windows.Data;

namespace SolreDor.Commons.Converters
{
    /// <summary>
    /// Cuts a text to the length given as the parameter (an int) and ends it in "...". A text
    /// that fits, and a parameter of 0, leave the text whole.
    /// </summary>
    public class StringTrimEllipsisConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value as string;
            int length = parameter == null ? 0 : System.Convert.ToInt32(parameter, CultureInfo.InvariantCulture);
            if (text == null || length <= 0 || text.Length <= length)
            {
                return value;
            }
            return text.Substring(0, length) + "...";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
