using System.Windows;

namespace Garsatra.About
{
    /// <summary>
    /// The components from other authors that the program ships or downloads, with their licences.
    /// </summary>
    public partial class ThirdParty : Window
    {
        public ThirdParty()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
