using Garsatra.Screenshot;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Garsatra.Screenshot
{
    /// <summary>
    /// Interaction logic for Timer10sec.xaml
    /// </summary>
    public partial class Timer10sec : Window
    {
        private const int NumberOfSeconds = 10;
        private const double OriginXOffset = 15;
        private const double OriginYOffset = 15;

        public Timer10sec()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Places the window 15 units in from the bottom-left corner of the primary work area,
            // above the taskbar.
            Point corner = SystemParameters.WorkArea.BottomLeft;

            Left = corner.X + OriginXOffset;
            Top = corner.Y - Height - OriginYOffset;
        }

        /// <summary>
        /// The countdown stays hidden until its storyboard starts; if the resource is absent or not
        /// a storyboard, it never appears.
        /// </summary>
        public void Start()
        {
            Storyboard sb = root.FindResource("animation") as Storyboard;

            if (sb != null)
            {
                // Begun on root, which resolves the names of the label and the arc it animates; a
                // second Begin starts it over.
                sb.Begin(root);
                root.Visibility = System.Windows.Visibility.Visible;
            }
        }
    }
}
