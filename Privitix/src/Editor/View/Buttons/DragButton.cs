/*
 * Builds a 22-unit-high horizontal strip from three pieces added left to right: a left cap image,
 * a middle section and a right cap image. The middle section tiles its background image and holds
 * a CrossIcon followed by a label whose text is bound to the Editor_DragMe property of
 * LanguageManager.Instance. Negative margins pull the middle over both caps, and a raised z-index
 * draws it above them. CrossIcon is a 16 by 16 canvas holding one image drawn at its natural size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Garsatra.Language;
using Binding = System.Windows.Data.Binding;

namespace Garsatra.Editor.View.Buttons
{
    public class DragButton : StackPanel
    {
        public DragButton()
        {
            Orientation = Orientation.Horizontal;
            Height = 22;
            // StackPanel lays children out in the order they are added, so these three calls must
            // stay in this order to give left cap, middle, right cap.
            AddLeft();
            AddCenter();
            AddRight();
        }

        private void AddLeft()
        {
            var grid = new Canvas
                           {
                               Height = 22,
                               Width = 20,
                               Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Privitix;component/Resources/panelMoveLeft.png"))),
                           };

            Children.Add(grid);
        }

        private void AddRight()
        {
            var grid = new Canvas
                           {
                               Height = 22,
                               Width = 20,
                               Margin = new Thickness(0,0,0,0),
                               Background = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Privitix;component/Resources/panelMoveRight.png"))),
                           };

            Children.Add(grid);
        }

        private void AddCenter()
        {
            var stackPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal,
                Height = 22,
            };

            var imageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Privitix;component/Resources/panelMoveCenter.png"));
            // Tiling with an absolute viewport the size of the image repeats the center image at
            // its natural size across whatever width the icon and label need, instead of
            // stretching a single copy.
            var imageBrush = new System.Windows.Media.ImageBrush(imageSource) {TileMode = System.Windows.Media.TileMode.Tile, Viewport = new Rect(0, 0, imageSource.Width, imageSource.Height), ViewportUnits = System.Windows.Media.BrushMappingMode.Absolute};

            stackPanel.Background = imageBrush;

            // The -6 left margin shifts the icon back into the area overlapped by the left cap.
            var x = new CrossIcon
                        {
                            HorizontalAlignment = HorizontalAlignment.Left,
                            VerticalAlignment = VerticalAlignment.Center,
                            Margin = new Thickness(-6, 0, 0, 0)
                        };
            
            stackPanel.Children.Add(x);
            var label = new Label
                            {
                                Padding = new Thickness(0),
                                Foreground = System.Windows.Media.Brushes.White,
                                VerticalAlignment = VerticalAlignment.Center,
                                Margin = new Thickness(5,0,0,0)
                            };
            // The label text comes through a binding to the Editor_DragMe property of
            // LanguageManager.Instance rather than from a fixed string.
            label.SetBinding(ContentControl.ContentProperty, new Binding { Source = LanguageManager.Instance, Path = new PropertyPath("Editor_DragMe") });
            stackPanel.Children.Add(label);

            // Margins of -1 and -5 make the middle overlap both caps; the z-index of 10 set next
            // keeps it drawn above them, since the caps keep the default z-index of 0.
            stackPanel.Margin = new Thickness(-1, 0, -5, 0);

            Panel.SetZIndex(stackPanel, 10);
            Children.Add(stackPanel);
        }
    }

    public class CrossIcon : Canvas
    {
        public CrossIcon()
        {
            Width = 16;
            Height = 16;

            var image = new Image()
                            {
                                Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Privitix;component/Resources/iconMove.png")),
                                Stretch = System.Windows.Media.Stretch.None,
                            };
            // Device-pixel snapping keeps the edges of the unscaled icon sharp.
            SnapsToDevicePixels = true;

            Children.Add(image);
        }
    }
}
