/*
 * One row of the "open with" menu: the application's file icon and its friendly name in a
 * two-column grid. Choosing the row records its index as SelectedAppToOpen and saves settings. It
 * then calls the run callback with the index, the path to execute and the name.
 */
using Garsatra.AppSettings;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Garsatra.Editor.View.Components
{
    public class OpenWithMenuItem : DropDownItem
    {
        Grid root;
        SystemTools.ApplicationInfo info;
        int index;
        RunExternalEditor run;

        public OpenWithMenuItem(SystemTools.ApplicationInfo theInfo, int theIndex, RunExternalEditor externalRunner)
            : base()
        {
            info = theInfo;
            index = theIndex;
            run = externalRunner;
            CreateItemDescription();
        }

        void CreateItemDescription()
        {
            root = new Grid
            {
                Margin = new Thickness(3, 5, 3, 5)
            };

            // 26 px leaves room for the 24 px icon, which is right-aligned in this column, plus a
            // small gap before the name.
            var column = new ColumnDefinition
            {
                Width = new GridLength(26)
            };

            root.ColumnDefinitions.Add(column);
            root.ColumnDefinitions.Add(new ColumnDefinition());

            AddIcon();
            AddDescription();

            SetChild(root);
        }

        void AddIcon()
        {
            // Any failure while extracting or converting the icon is swallowed, and the row shows
            // text only. The image is added to the grid only after conversion succeeds.
            try
            {
                // The icon is taken from componentPath, while launching uses pathToExecute; these
                // are separate fields of the info.
                var icon = System.Drawing.Icon.ExtractAssociatedIcon(info.componentPath);

                var image = new Image()
                {
                    Width = 24,
                    Height = 24
                };

                RenderOptions.SetBitmapScalingMode(image, BitmapScalingMode.HighQuality);
                image.Source = SystemTools.IconUtilities.ToImageSource(icon);
                Grid.SetColumn(image, 0);
                root.Children.Add(image);
                image.HorizontalAlignment = HorizontalAlignment.Right;
                image.VerticalAlignment = VerticalAlignment.Center;
            }
            catch
            { }
        }

        void AddDescription()
        {
            var label = new Label
            {
                Content = info.friendlyName,
                FontSize = 12,
                Foreground = Brushes.GhostWhite,
                Margin = new Thickness(0, 0, 5, 0)
            };

            Grid.SetColumn(label, 1);
            root.Children.Add(label);
        }

        protected override void ItemChosen()
        {
            // Settings are saved before the runner is called, so the choice persists even if
            // launching throws.
            SettingsManager.Instance.SelectedAppToOpen = index;
            SettingsManager.Instance.Save();
            run(index, info.pathToExecute, info.friendlyName);
        }
    }
}
