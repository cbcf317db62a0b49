/*
 * Window that shows a caller-supplied text; its button saves the application settings through the
 * shared SettingsManager instance and then closes the window.
 */
using Garsatra.AppSettings;
using System.Windows;

namespace Garsatra.Games
{
    /// <summary>
    /// Interaction logic for GamesInfo.xaml
    /// </summary>
    public partial class GamesInfo : Window
    {
        public GamesInfo(string theText)
        {
            InitializeComponent();
            tbGreetingText.Text = theText;
        }                

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            SettingsManager.Instance.Save();
            this.Close();
        }
    }
}
