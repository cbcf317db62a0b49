/*
 * A panel for entering a new frame width and height and for toggling proportion preservation. It
 * binds directly to FrameWidthText, FrameHeightText and PreserveRatio on context.frame. The text
 * bindings are two-way with explicit updates, and every TextChanged pushes the value at once, so
 * each keystroke reaches the frame. No validation happens in this form. The OK handler is attached
 * in the constructor, and callers detach it with FreeHandler using the same delegate.
 */
using Garsatra.Editor.Controller;
using Garsatra.Editor.View.Buttons;
using Garsatra.Language;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Garsatra.Editor.View.Components
{
    public class ResizeForm : Border
    {
        EditorController context;
        StackPanel root;
        TopTextButton button;

        public ResizeForm(EditorController controller, EventHandler okHandler)
        {
            context = controller;
            root = new StackPanel();
            root.VerticalAlignment = VerticalAlignment.Center;
            Child = root;

            CreateRows();
            SetParameters();
            // button is null until CreateRowWithCheckBox assigns it, so this line has to follow
            // CreateRows.
            button.OnClick += okHandler;
        }

        void CreateRows()
        {
            CreateRowWithTextBoxes();
            CreateRowWithCheckBox();
        }

        /// <summary>
        /// Removal matches by delegate, so only the instance passed to the constructor detaches the
        /// OK handler; any other delegate leaves it attached.
        /// </summary>
        public void FreeHandler(EventHandler handler)
        {
            button.OnClick -= handler;
        }

        void CreateRowWithTextBoxes()
        {
            var grid = new Grid
            {
                Margin = new Thickness(10, 0, 10, 0)
            };

            // The same 1*, 15 px, 1* layout as the crop form: equal-width boxes with a fixed gap
            // for the "x".
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            var separatorSpacer = new ColumnDefinition
            {
                Width = new GridLength(15)
            };

            grid.ColumnDefinitions.Add(separatorSpacer);
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.HorizontalAlignment = HorizontalAlignment.Stretch;
            grid.VerticalAlignment = VerticalAlignment.Center;

            var tbWidth = new TextBox
            {
                Height = 23
            };

            Grid.SetColumn(tbWidth, 0);
            tbWidth.VerticalAlignment = VerticalAlignment.Center;
            tbWidth.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);
            grid.Children.Add(tbWidth);

            // With Explicit, WPF does not copy text to the source on its own (the TextBox default
            // would be on lost focus); TextBox_TextChanged does that on every change.
            var widthBinding = new Binding
            {
                Source = context.frame,
                Path = new PropertyPath("FrameWidthText"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.Explicit
            };

            tbWidth.SetBinding(TextBox.TextProperty, widthBinding);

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

            var tbHeight = new TextBox();
            var heightBinding = new Binding
            {
                Source = context.frame,
                Path = new PropertyPath("FrameHeightText"),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.Explicit
            };

            tbHeight.SetBinding(TextBox.TextProperty, heightBinding);

            tbHeight.VerticalAlignment = VerticalAlignment.Center;
            tbHeight.TextChanged += new TextChangedEventHandler(TextBox_TextChanged);
            tbHeight.Height = 23;
            Grid.SetColumn(tbHeight, 2);
            grid.Children.Add(tbHeight);
            root.Children.Add(grid);
        }

        /// <summary>
        /// Pushes the box's current text into the frame immediately. This assumes the sender is one
        /// of the two bound boxes, since other senders would have no binding expression.
        /// </summary>
        void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            (sender as TextBox).GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }

        void CreateRowWithCheckBox()
        {
            var grid = new Grid
            {
                Margin = new Thickness(10, 5, 10, 0),
                SnapsToDevicePixels = true
            };

            var checkBox = new CheckBox();
            var binding = new Binding
            {
                Source = LanguageManager.Instance,
                Path = new PropertyPath("Resize_PreserveProportions")
            };

            checkBox.SetBinding(CheckBox.ContentProperty, binding);

            checkBox.VerticalAlignment = VerticalAlignment.Center;
            checkBox.HorizontalAlignment = HorizontalAlignment.Left;
            checkBox.Foreground = Brushes.GhostWhite;

            // IsChecked binds two-way by default, so the checkbox both shows and sets the frame's
            // PreserveRatio.
            var checkBinding = new Binding
            {
                Source = context.frame,
                Path = new PropertyPath("PreserveRatio")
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

        void SetParameters()
        {
            CornerRadius = new CornerRadius(3);
            Background = new SolidColorBrush(Color.FromArgb(150, 0, 0, 0));
            // Wider than the crop form (210 vs 160) to fit the longer checkbox caption next to the
            // OK button.
            Width = 210;
            Height = 65;
        }
    }
}
