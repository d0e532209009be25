// Stand-in for the Turnstile items control of the Alexis.WindowsPhone.Controls library, written from
// this code base's callers (MainView.xaml and MainView.xaml.cs). Its tile animations are visual only:
// AnimateTiles records what was asked and shows every tile.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Alexis.WindowsPhone.Controls.Turnstile
{
    public enum EnterMode { Enter, Exit, Expand }
    public enum YDirection { Up, Down }
    public enum ZDirection { Forward, Back }

    public class Turnstile : ItemsControl
    {
        /// <summary>The last animation asked for, e.g. "Enter Down Forward".</summary>
        public string LastAnimation { get; private set; }

        public void AnimateTiles(EnterMode mode, YDirection yDirection, ZDirection zDirection)
        {
            AnimateTiles(mode, yDirection, zDirection, TimeSpan.FromMilliseconds(300));
        }

        public void AnimateTiles(EnterMode mode, YDirection yDirection, ZDirection zDirection, TimeSpan duration)
        {
            LastAnimation = mode + " " + yDirection + " " + zDirection;
            UIElement tile;
            for (int i = 0; (tile = ItemContainerGenerator.ContainerFromIndex(i) as UIElement) != null; i++)
            {
                tile.Opacity = 1;
            }
        }
    }
}
