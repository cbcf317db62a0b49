/*
 * Builds a small semi-transparent panel for editing a crop's width and height and for toggling a
 * square constraint, kept in step with a Crop object in both directions. Typed text is written to
 * crop.WidthText or crop.HeightText only when it parses as a positive integer; otherwise the box
 * is reset to the crop's current value. Crop's PropertyChanged flows back into the boxes through
 * SetWidthField and SetHeightField. Those setters compare before assigning, so a value that
 * already matches is not written again and does not raise another TextChanged. The OK button is
 * exposed through a public field so the caller can attach its own click handling.
 */
using Garsatra.Editor.View.Buttons;
using Garsatra.Language;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Garsatra.Editor.View.Components
{
    public class CropForm : Border
    {
        StackPanel root;
        /// <summary>
        /// Source and target for both text boxes. It is also the binding source for the square
        /// checkbox.
        /// </summary>
        Crop crop;
        TextBox tbWidth;
        TextBox tbHeight;
        /// <summary>
        /// Public so the owner can hook the OK click; the form itself attaches no handler to it.
        /// </summary>
        public TopTextButton button;

        public CropForm(Crop theCrop)
        {
            crop = theCrop;
            root = new StackPanel();

            root.VerticalAlignment = VerticalAlignment.Center;
            root.HorizontalAlignment = HorizontalAlignment.Stretch;
            Child = root;

            // Must run first: it creates tbWidth and tbHeight, which the field setters below
            // dereference. It also attaches the TextChanged handlers, so the initial fill passes
            // through the same validation.
            CreateRows();
            SetParameters();
            SubscribePropertyChangedEvent();
            SetWidthField();
            SetHeightField();
        }

        void CreateRows()
        {
            CreateRowWithTextBoxes();
            CreateRowWithCheckBox();
        }

        void CreateRowWithTextBoxes()
        {
            // Three columns: two star columns that split the free width equally between the boxes,
            // with a fixed 15 px spacer between them for the "x" label.
            var grid = new Grid
            {
                Margin = new Thickness(10, 0, 10, 0)
            };

            grid.ColumnDefinitions.Add(new ColumnDefinition());

            var separatorSpacer = new ColumnDefinition
            {
                Width = new GridLength(15)
            };

            grid.ColumnDefinitions.Add(separatorSpacer);

            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.HorizontalAlignment = HorizontalAlignment.Stretch;
            grid.VerticalAlignment = VerticalAlignment.Center;

            tbWidth = new TextBox();
            tbWidth.TextChanged += new TextChangedEventHandler(TextBox_WidthTextChanged);
            tbWidth.Height = 23;
            Grid.SetColumn(tbWidth, 0);
            grid.Children.Add(tbWidth);

            var separator = new Label
            {
                Content = "x",
                Padding = new Thickness(0),
                Foreground = Brushes.GhostWhite,
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Center
            };

            Grid.SetColumn(separator, 1);
            grid.Children.Add(separator);

            tbHeight = new TextBox();
            tbHeight.Height = 23;
            tbHeight.TextChanged += new TextChangedEventHandler(TextBox_HeightTextChanged);
            Grid.SetColumn(tbHeight, 2);
            grid.Children.Add(tbHeight);
            root.Children.Add(grid);
        }

        void TextBox_WidthTextChanged(object sender, TextChangedEventArgs e)
        {
            // The raw text is stored, not the parsed number, so "007" is written as typed. For
            // "0", "-5", "" or "12a" the box snaps back to crop.WidthText, so clearing the box
            // restores the last valid value.
            if (int.TryParse(tbWidth.Text, out int width) && width > 0)
            {
                crop.WidthText = tbWidth.Text;
            }
            else
            {
                SetWidthField();
            }
        }

        void TextBox_HeightTextChanged(object sender, TextChangedEventArgs e)
        {
            // Same rule as the width box.
            if (int.TryParse(tbHeight.Text, out int height) && height > 0)
            {
                crop.HeightText = tbHeight.Text;
            }
            else
            {
                SetHeightField();
            }
        }

        void CreateRowWithCheckBox()
        {
            var grid = new Grid
            {
                Margin = new Thickness(10, 5, 10, 0),
                SnapsToDevicePixels = true
            };

            var checkBox = new CheckBox();
            // Binding the label to the LanguageManager property lets the checkbox caption follow
            // the current language.
            var binding = new Binding
            {
                Source = LanguageManager.Instance,
                Path = new PropertyPath("Editor_Crop_Square")
            };

            checkBox.SetBinding(CheckBox.ContentProperty, binding);

            checkBox.VerticalAlignment = VerticalAlignment.Center;
            checkBox.HorizontalAlignment = HorizontalAlignment.Left;
            checkBox.Foreground = Brushes.GhostWhite;
            // IsChecked binds two-way by default in WPF, so clicking the box writes
            // crop.ForceSquare and a change on the crop updates the box.
            var checkBinding = new Binding
            {
                Source = crop,
                Path = new PropertyPath("ForceSquare")
            };

            checkBox.SetBinding(CheckBox.IsCheckedProperty, checkBinding);

            grid.Children.Add(checkBox);

            var okButton = new TopTextButton
            {
                Height = 25,
                Width = 45,
                Title = "OK",
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Right
            };

            button = okButton;

            grid.Children.Add(okButton);
            root.Children.Add(grid);
        }

        void SubscribePropertyChangedEvent()
        {
            crop.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(crop_PropertyChanged);
        }

        /// <summary>
        /// Only the two text properties are mirrored here. Any other name, ForceSquare included, is
        /// ignored because the checkbox binding covers it.
        /// </summary>
        void crop_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WidthText")
            {
                SetWidthField();
            }
            else if(e.PropertyName == "HeightText")
            {
                SetHeightField();
            }
        }

        void SetWidthField()
        {
            var text = crop.WidthText;

            // The equality check stops a redundant assignment that would raise TextChanged again
            // and move the caret.
            if (tbWidth.Text != text)
            {
                tbWidth.Text = text;
                // Putting the caret at the end lets the user keep typing after the text is
                // replaced programmatically.
                tbWidth.CaretIndex = text.Length;
            }
        }

        void SetHeightField()
        {
            var text = crop.HeightText;

            if (tbHeight.Text != text)
            {
                tbHeight.Text = text;
                tbHeight.CaretIndex = text.Length;
            }
        }

        void SetParameters()
        {
            CornerRadius = new CornerRadius(3);
            // Black at alpha 150 of 255, about 59% opaque, so the image behind stays partly
            // visible.
            Background = new SolidColorBrush(Color.FromArgb(150, 0, 0, 0));
            Width = 160;
            Height = 65;
        }
    }
}
