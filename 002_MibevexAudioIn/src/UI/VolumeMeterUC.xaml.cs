/*
 * Makes the visible VolumeMeter bar follow RawVolumeMeter through a short animation. It rises over
 * 0.05 s and falls over 0.2 s, so the bar jumps up quickly and sinks slowly. The same storyboard
 * and animation are reused, restarted on every raw value change.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows;

namespace Mibevex.AudioIn.UI
{
    /// <summary>
    /// Interaction logic for VolumeMeterUC.xaml
    /// </summary>
    public partial class VolumeMeterUC : UserControl
    {
        public VolumeMeterUC()
        {
            this.InitializeComponent();

            DoubleAnimation animation = new DoubleAnimation();
            Storyboard sb = new Storyboard();
            animation.To = RawVolumeMeter.Value;
            Duration growDureation = new Duration(TimeSpan.FromSeconds(0.05));
            Duration fallDureation = new Duration(TimeSpan.FromSeconds(0.2));
            animation.Duration = growDureation;
            Storyboard.SetTarget(animation, VolumeMeter);
            Storyboard.SetTargetProperty(animation, new PropertyPath(ProgressBar.ValueProperty));
            sb.Children.Add(animation);
            sb.Begin();

            RawVolumeMeter.ValueChanged += (s, e) =>
            {
                sb.Stop();
                animation.To = RawVolumeMeter.Value;
                // Starting from the bar's currently displayed value stops it snapping back when an
                // animation is interrupted midway.
                animation.From = VolumeMeter.Value;
                animation.Duration = RawVolumeMeter.Value > VolumeMeter.Value ? growDureation : fallDureation;
                sb.Begin();
            };
        }
    }
}
