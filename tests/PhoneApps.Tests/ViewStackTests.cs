using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using SolreDor.Commons.Containers.ViewStack;
using Xunit;

namespace PhoneApps.Tests
{
    public class ViewStackTests
    {
        [Fact]
        public void SteppingToTheLastChildShowsItOnceTheHideEffectEnds()
        {
            TestPhone.Wipe();
            new Application();
            var stack = new ViewStack();
            for (int i = 0; i < 3; i++) stack.Children.Add(new Border { Name = "view" + i });
            var fade = new DoubleAnimation { To = 0.5, Duration = new Duration(TimeSpan.FromMilliseconds(300)) };
            Storyboard.SetTargetProperty(fade, new PropertyPath("Opacity"));
            var hide = new Storyboard();
            hide.Children.Add(fade);
            Storyboard.SetTarget(hide, stack);
            stack.HideEffect = hide;
            Application.Current.RootVisual = stack;
            StandIn.Pump();

            stack.SelectedIndex = 2;
            StandIn.Pump();
            Assert.Equal(Visibility.Visible, stack.Children[0].Visibility);
            Assert.Equal(Visibility.Collapsed, stack.Children[2].Visibility);

            StandIn.Clock.Advance(TimeSpan.FromMilliseconds(400));
            Assert.Equal(Visibility.Collapsed, stack.Children[0].Visibility);
            Assert.Equal(Visibility.Visible, stack.Children[2].Visibility);
            Assert.Equal(Visibility.Collapsed, stack.Children[1].Visibility);
        }
    }
}
