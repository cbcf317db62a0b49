/*
 * Shows a miniature that, once Start is called, slides to the lower-left part of the working area
 * and shrinks there. The miniature's layout transform is set once in the constructor, so later
 * scale animations on it also change the miniature's layout size. The isDroppedHere flag is set
 * when a drop event reaches this window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Media.Animation;
using Garsatra.Measure;

namespace Garsatra.Editor.View
{
    public partial class MiniatureWindow
    {
        #region private data

        /// <summary>
        /// Shared with the miniature as its LayoutTransform, so animating it resizes the miniature
        /// for layout as well as for drawing.
        /// </summary>
        private ScaleTransform trans = new ScaleTransform(1.0, 1.0);
        private DispatcherTimer timer = new DispatcherTimer();

        public bool isDroppedHere;
      

        #endregion

        #region constructor
        
        public MiniatureWindow()
        {
            InitializeComponent();
            this.miniature.LayoutTransform = trans;
        }
        
        #endregion

        #region public methods

        public void Start(double width, double height, double left, double top, ScreenMeasures screen)
        {
            // Scales the miniature so it ends about 100 units tall, e.g. a height of 400 gives
            // 0.25.
            double scaleFactor = 100/height;

            // 3,000,000 ticks of 100 ns is 0.3 seconds, shared by all three animations so they
            // finish together.
            Duration animationMovementDuration = new Duration(new TimeSpan(3000000));
            DoubleAnimation slidingAnimationLeft =
                new DoubleAnimation(15,
                                    animationMovementDuration, FillBehavior.HoldEnd);
            slidingAnimationLeft.BeginTime = new TimeSpan();

            // Puts the miniature's top 115 units above the working area's height.
            DoubleAnimation slidingAnimationBottom =
              new DoubleAnimation(screen.WorkingAreaHeightInUnits - 115,
                                  animationMovementDuration, FillBehavior.HoldEnd);
            slidingAnimationBottom.BeginTime = new TimeSpan();

            // One animation drives both ScaleX and ScaleY, so the aspect ratio is kept.
            DoubleAnimation scalingAnimation = new DoubleAnimation(scaleFactor, animationMovementDuration, FillBehavior.HoldEnd);
            scalingAnimation.BeginTime = new TimeSpan();

            miniature.BeginAnimation(Canvas.TopProperty, slidingAnimationBottom);
            miniature.BeginAnimation(Canvas.LeftProperty, slidingAnimationLeft);
            trans.BeginAnimation(ScaleTransform.ScaleXProperty, scalingAnimation);
            trans.BeginAnimation(ScaleTransform.ScaleYProperty, scalingAnimation);
        }
        
        #endregion

        #region private methods

        private void GetLowLeftPosition(out double X, out double Y, ScreenMeasures screen)
        {
            X = screen.WorkingAreaLeftInUnits;
            Y = screen.WorkingAreaBottomInUnits;
        }

        private void wnd_Drop(object sender, System.Windows.DragEventArgs e)
        {
            // Nothing in this class clears the flag once it is set.
            isDroppedHere = true;
        }

        #endregion
    }
}
