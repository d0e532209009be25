using System.Windows;
using Microsoft.Phone.Controls;

namespace SolreDor.Example
{
    public partial class MainPage : PhoneApplicationPage
    {
        public MainPage()
        {
            InitializeComponent();
        }

        private void PreviousButton_Click(object sender, RoutedEventArgs e)
        {
            if (viewStack.SelectedIndex > 0)
            {
                viewStack.SelectedIndex -= 1;
            }
        }

        private void NextButton_Click(object sender, RoutedEventArgs e)
        {
            if (viewStack.SelectedIndex < viewStack.Children.Count - 1)
            {
                viewStack.SelectedIndex += 1;
            }
        }

        private void ResetZoomButton_Click(object sender, RoutedEventArgs e)
        {
            zoomableContentControl.ResetZoom();
        }
    }
}
