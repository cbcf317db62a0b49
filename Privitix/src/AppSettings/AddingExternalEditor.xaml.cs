using System.Collections.Generic;
using System.IO;
using System.Windows;
using Garsatra.SystemTools;

namespace Garsatra.AppSettings
{
    /// <summary>
    /// Lists the programs installed on the machine; the chosen one joins the external editors.
    /// </summary>
    public partial class AddingExternalEditor : Window
    {
        public AddingExternalEditor()
        {
            InitializeComponent();
            listApps.ItemsSource = InstalledAppsEnumerator.Instance.InstalledApps;
        }

        /// <summary>
        /// The program is started with the image path as its one argument, as the open-with
        /// entries from the registry are.
        /// </summary>
        private void btnAdd_Click(object sender, RoutedEventArgs e)
        {
            var app = listApps.SelectedItem as InstalledAppInfo;
            if (app == null)
                return;

            var apps = new List<ApplicationInfo>(SettingsManager.Instance.OpenWithApps ?? new ApplicationInfo[0]);
            apps.Add(new ApplicationInfo
            {
                friendlyName = app.FriendlyName ?? Path.GetFileNameWithoutExtension(app.Path),
                pathToExecute = "\"" + app.Path + "\" \"{0}\"",
                componentPath = app.Path
            });
            SettingsManager.Instance.OpenWithApps = apps.ToArray();
            SettingsManager.Instance.Save();
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
