using System.Text.RegularExpressions;

namespace SolreDor.Commons.Extensions
{
    public static class Validation
    {
        public static bool IsEmail(this string s)
        {

            // The pattern is anchored, so the whole of s must be the address.
            var r = new Regex(@"^([a-zA-Z0-9_\-\.]+)@((\[[0-9]{1,3}" + @"\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([a-zA-Z0-9\-]+\" + @".)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$", RegexOptions.IgnoreCase | RegexOptions.IgnorePatternWhitespace | RegexOptions.CultureInvariant);
            return r.IsMatch(s);
            
        }

        public static bool IsPhone(this string s)
        {

            // Also anchored. The area code and the exchange must start with a digit from 2 to 9.
            var r = new Regex(@"^([(]?([2-9]\d{2})[)]?|([2-9]\d{2}))(-?| ?)[2-9]\d{2}[- ]?\d{4}$", RegexOptions.CultureInvariant);
            return r.IsMatch(s);

        }
    }
}
