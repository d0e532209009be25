using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.IO.IsolatedStorage;
using System.Resources;

namespace AccountHelper.Languages
{
    public class LocalizedStrings
    {
        public LocalizedStrings()
        {
        }

        /// <summary>
        /// A strongly-typed resource class, for looking up localized strings, etc.
        /// </summary>
        private static LanguageResource localizedresources = new LanguageResource();
        public LanguageResource Languages
        {
            get
            {
                return localizedresources;
            }
        }
    } 
}
