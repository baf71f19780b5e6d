/*
 * Spins imgLoading about its centre, one full turn per second, for as long as it is visible. The
 * constructor builds the storyboard, and the visibility handler starts it when the image becomes
 * visible and stops it when it is hidden. Running in the designer, the handler does nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using System.Windows.Media.Animation;

using System.ComponentModel;

namespace ZenmeMex.UserControls
{
    /// <summary>
    /// Interaction logic for RzLoadingAnimation.xaml
    /// </summary>
    public partial class RzLoadingAnimation : UserControl
    {
        Storyboard storyboard;

        public RzLoadingAnimation()
        {
            InitializeComponent();

            // A RotateTransform must be in place for the storyboard's property path to reach its
            // Angle.
            imgLoading.RenderTransform = new RotateTransform();
            // Rotates about the image centre instead of its top-left corner.
            imgLoading.RenderTransformOrigin = new Point(0.5, 0.5);

            storyboard = new Storyboard();

            storyboard.Duration = new Duration(TimeSpan.FromSeconds(1));
            // Repeats forever, so the image keeps turning until the handler stops it.
            storyboard.RepeatBehavior = RepeatBehavior.Forever;

            DoubleAnimation animation = new DoubleAnimation
            {
                From = 0,
                To = 360,
                Duration = storyboard.Duration
            };

            Storyboard.SetTarget(animation, imgLoading);
            Storyboard.SetTargetProperty(animation, new PropertyPath("(UIElement.RenderTransform).(RotateTransform.Angle)"));

            storyboard.Children.Add(animation);
        }

        private void imgLoading_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Skips starting the storyboard inside the designer; at run time it follows the
            // image's new visibility.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                if ((bool)e.NewValue)
                    storyboard.Begin();
                else
                    storyboard.Stop();
            }
        }
    }
}
