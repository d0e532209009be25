using System.Windows;
using SolreDor.Commons.Phone.Silverlight.Controls;

namespace SolreDor.Example
{
    /// <summary>
    /// The example's second page: a page base whose view stack the back key steps down before it leaves the page.
    /// </summary>
    public partial class SecondPage : PhoneBasePage
    {
        public SecondPage()
        {
            InitializeComponent();
        }

        private void NextStepButton_Click(object sender, RoutedEventArgs e)
        {
            if (phoneViewStack.SelectedIndex < phoneViewStack.Children.Count - 1)
            {
                phoneViewStack.SelectedIndex += 1;
            }
        }

        private void QuietBackButton_Click(object sender, RoutedEventArgs e)
        {
            // The root frame skips its NavigateOut and NavigateIn states for this one navigation.
            ((App)Application.Current).RootFrame.DisableAnimationOneTime = true;
            NavigationService.GoBack();
        }
    }
}
