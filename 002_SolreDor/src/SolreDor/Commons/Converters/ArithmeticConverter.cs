using System;
using System.Globalization;
using System.Windows.Data;
using System.Text.RegularExpressions;

namespace SolreDor.Commons.Converters
{
    /// <summary>
    /// Applies one operation to a double: the parameter is an operator (+ - * /) and a number,
    /// so 10 with "*2" gives 20 and 10 with "+ -4" gives 6.
    /// </summary>
    public class ArithmeticConverter : IValueConverter
    {
        private const string ArithmeticParseExpression = @"([+\-*/]{1,1})\s{0,}(\-?[\d\.]+)";

        private Regex arithmeticRegex = new Regex(ArithmeticParseExpression);

        #region IValueConverter Members

        /// <summary>
        /// Returns the value unchanged when it is not a double or the parameter holds no operation.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is double) || parameter == null)
            {
                return value;
            }
            Match match = arithmeticRegex.Match(parameter.ToString());
            if (!match.Success)
            {
                return value;
            }
            double number = (double)value;
            double operand = double.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture);
            switch (match.Groups[1].Value)
            {
                case "+":
                    return number + operand;
                case "-":
                    return number - operand;
                case "*":
                    return number * operand;
                default:
                    return number / operand;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
