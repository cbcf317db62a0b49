/*
 * Shows a round countdown badge. A centred label counts whole seconds down, while a pie of elapsed
 * time grows clockwise from the top over a darker pie of remaining time. Start launches two
 * DispatcherTimers on the UI thread. One decrements the label each second and halts at 1; the
 * other advances the shared angle field in 60 equal steps and forces a redraw. OnRender turns that
 * angle into two sectors, and Hide blanks the label and suppresses all painting.
 */
using System;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Shapes;

namespace Garsatra.Screenshot.Crop
{
    public class CountdownVisibleTimer: Grid
    {
        /// <summary>
        /// Public because the crop overlay reserves room for this badge when it places its
        /// magnifier.
        /// </summary>
        public const double Dimension = 50;
        /// <summary>
        /// Number of steps the pie takes to make one full turn.
        /// </summary>
        private const int Fractions = 60;
        private DispatcherTimer secondsTimer;
        private DispatcherTimer fractionTimer;
        private int secondsToEnd;
        private Label secondsLabel;
        private readonly Brush backBrush = new SolidColorBrush(Color.FromArgb(100, 0x00, 0x00, 0x00));
        private readonly Brush lightBrush = new SolidColorBrush(Color.FromArgb(70, 0x00, 0x00, 0x00));
        /// <summary>
        /// Under the point mapping used in OnRender, (r + r·cos a, r − r·sin a), both π/2 and −1.5π
        /// land on the top of the circle. They are 2π apart, so the angle sweeps one full clockwise
        /// turn between them.
        /// </summary>
        private double angleStart = Math.PI / 2;
        private double angleStop = -1.5 * Math.PI;
        private double angleStep;
        private double angle;
        private bool isShown = true;
        
        public CountdownVisibleTimer(int seconds)
        {
            secondsToEnd = seconds;
            secondsTimer = new DispatcherTimer();
            secondsTimer.Interval = new TimeSpan(1 * TimeSpan.TicksPerSecond);
            secondsTimer.Tick += new EventHandler(secondsTimer_Tick);
            fractionTimer = new DispatcherTimer();
            // The sweep is spread over seconds − 1 so it ends when the label reaches 1. For 5
            // seconds each step lasts 4 s / 60 ≈ 67 ms, and 60 steps take 4 s, the same as the
            // four label ticks from 5 down to 1.
            fractionTimer.Interval = new TimeSpan(1 * TimeSpan.TicksPerSecond * (seconds - 1) / Fractions);
            fractionTimer.Tick += new EventHandler(fractionTimer_Tick);
            angle = angleStart;
            // Always 2π / 60, about 0.105 rad per step.
            angleStep = (angleStart - angleStop) / Fractions;
            Width = Dimension;
            Height = Dimension;
            CreateText();
        }
        
        private void fractionTimer_Tick(object sender, EventArgs e)
        {
            angle -= angleStep;
            InvalidateVisual();
            // Stops once a full turn is done so the angle doesn't run past the end.
            if (angle <= angleStop)
            {
                fractionTimer.Stop();
            }
        }

        private void secondsTimer_Tick(object sender, EventArgs e)
        {
            secondsToEnd--;
            secondsLabel.Content = secondsToEnd.ToString();
            // The label is left showing 1; the countdown never displays 0.
            if (secondsToEnd == 1)
            {
                secondsTimer.Stop();
            }
        }

        private void CreateText()
        {
            secondsLabel = new Label();
            secondsLabel.Content = secondsToEnd.ToString();
            secondsLabel.FontSize = 26;
            secondsLabel.FontFamily = new FontFamily("Tahoma");
            secondsLabel.FontWeight = FontWeights.Black;
            secondsLabel.Foreground = Brushes.White;
            secondsLabel.HorizontalAlignment = HorizontalAlignment.Center;
            secondsLabel.VerticalAlignment = VerticalAlignment.Center;
            Children.Add(secondsLabel);
        }

        private void CreateCircle()
        {
            Ellipse ellipse = new Ellipse();
            ellipse.Width = Dimension;
            ellipse.Height = Dimension;
            ellipse.Fill = Brushes.Red;
            ellipse.HorizontalAlignment = HorizontalAlignment.Center;
            ellipse.VerticalAlignment = VerticalAlignment.Center;
            Children.Add(ellipse);
        }

        /// <summary>
        /// The elapsed sector runs clockwise from the top to the current angle, and the remaining
        /// sector runs counterclockwise from the same top point back to that angle, so together
        /// they fill the circle. Each sector is split into four arcs so no single arc spans more
        /// than a quarter turn. ArcSegment defaults to the small arc, which would pick the wrong
        /// side for a span of over half a circle.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            if (isShown)
            {
                base.OnRender(dc);
                // Drawing lightning
                double r = Dimension / 2;
                double a;
                PathFigure pathFigure = new PathFigure();
                pathFigure.StartPoint = new Point(r, r); // center
                pathFigure.IsClosed = true;
                LineSegment linePoint1 = new LineSegment();
                linePoint1.Point = new Point(r, 0); // first point
                pathFigure.Segments.Add(linePoint1);
                // Example: after 15 of 60 steps the angle is 0, so da is π/8 and the four arcs end
                // at 3π/8, π/4, π/8 and 0, the rightmost point.
                double da = (angleStart - angle) / 4.0;
                for (int i = 1; i <= 4; i++)
                {
                    a = angleStart - i * da;
                    ArcSegment arcSegment = new ArcSegment();
                    arcSegment.Point = new Point(r + r * Math.Cos(a), r - r * Math.Sin(a)); // end point of the segment
                    arcSegment.Size = new Size(r, r); // radius
                    arcSegment.SweepDirection = SweepDirection.Clockwise; // Направление в котором рисуется окружность
                    pathFigure.Segments.Add(arcSegment);
                }
                PathGeometry geometry = new PathGeometry();
                geometry.Figures.Add(pathFigure);
                dc.DrawGeometry(lightBrush, null, geometry);

                // Drawing background
                pathFigure = new PathFigure();
                pathFigure.StartPoint = new Point(r, r); // center
                pathFigure.IsClosed = true;
                linePoint1 = new LineSegment();
                linePoint1.Point = new Point(r, 0); // first point
                pathFigure.Segments.Add(linePoint1);
                // The remaining span is also split into four. At the start the angle equals
                // angleStart, so this sector is the whole circle and the elapsed one has zero
                // width.
                da = (angle - angleStop) / 4.0;
                for (int i = 1; i <= 4; i++)
                {
                    a = angleStop + da * i;
                    ArcSegment arcSegment = new ArcSegment();
                    arcSegment.Point = new Point(r + r * Math.Cos(a), r - r * Math.Sin(a)); // end point of the segment
                    arcSegment.Size = new Size(r, r); // radius
                    arcSegment.SweepDirection = SweepDirection.Counterclockwise; // Направление в котором рисуется окружность
                    pathFigure.Segments.Add(arcSegment);
                }
                geometry = new PathGeometry();
                geometry.Figures.Add(pathFigure);
                dc.DrawGeometry(backBrush, null, geometry);
            }
        }
        
        public void Start()
        {
            secondsTimer.Start();
            fractionTimer.Start();
        }

        public void Stop()
        {
            // do nothing
        }
        
        /// <summary>
        /// Makes OnRender skip all drawing, including the base panel rendering; InvalidateVisual
        /// forces that empty render at once.
        /// </summary>
        public void Hide()
        {
            secondsLabel.Content = "";
            isShown = false;
            InvalidateVisual();
        }
    }
}
