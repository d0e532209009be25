using System.Windows;
using SolreDor.Commons.Phone.Silverlight.Controls;

namespace SolreDor.Example
{
    public partial class App : Application
    {
        /// <summary>
        /// The app's root frame: the library's animating frame.
        /// </summary>
        public PhoneAnimatingFrame RootFrame { get; private set; }

        public App()
        {
            InitializeComponent();
            RootFrame = new PhoneAnimatingFrame();
            RootVisual = RootFrame;
        }
    }
}
