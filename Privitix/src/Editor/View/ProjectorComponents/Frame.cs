/*
 * Builds a picture editor frame as a stack of stage layers over an image and keeps them aligned
 * with the viewport's offset, scale and resize factors. The constructor passes the image size to
 * the base viewport, then creates the glow, back, drawing, front and markers layers and adds them
 * to Children in that order. Whenever Scale is set or the viewport geometry changes, RefreshStages
 * pushes clip, offset and scale to each stage. DrawFullScene and DrawVisibleScene render the back
 * and drawing stages into bitmaps. ImplementSizeChanged wraps the refresh in the drawing stage's
 * cache handling.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using Garsatra.Editor.View.ProjectorComponents;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media.Effects;

namespace Garsatra.Editor.View.ProjectorComponents
{
    public class Frame : Viewport, INotifyPropertyChanged
    {
        /// <summary>
        /// These fields are null until CreateStages runs, which happens only after the base
        /// constructor, so each refresh method checks for null first.
        /// </summary>
        public GlowStage glowStage;
        public BackStage backStage;
        public DrawingStage drawingStage;
        public FrontStage frontStage;
        public MarkersLayer markersLayer;


        /// <summary>
        /// BitmapSource.Width and Height are in device-independent units, not pixels; for example,
        /// 960 pixels at 192 DPI give 480.
        /// </summary>
        public Frame(BitmapSource image, double desiredWidth, double desiredHeight):base(image.Width, image.Height, desiredWidth, desiredHeight)
        {
            CreateStages(image);
        }

       
        private void  CreateStages(BitmapSource image)
        {
            CreateGlowStage();
            CreateBackStage(image);
            CreateDrawingstage();
            CreateFrontStage();
            CreateMarkersLayer();
        }


        public double Scale
        {
            get 
            {
                return VisualScale;
            }
            set 
            {
                VisualScale = value;
                RefreshStages();
            }
        }

        private void CreateGlowStage()
        {
            glowStage = new GlowStage();
            Children.Add(glowStage);
        }

        private void CreateBackStage(BitmapSource image)
        {
            backStage = new BackStage(image);
            Children.Add(backStage);
        }

        private void CreateDrawingstage()
        {
            drawingStage = new DrawingStage();
            Children.Add(drawingStage);
        }

        private void CreateFrontStage()
        {
            frontStage = new FrontStage();
            Children.Add(frontStage);
        }

        private void CreateMarkersLayer()
        {
            // The markers layer is given delegates to this frame's conversion methods, so it maps
            // real coordinates through the frame rather than receiving offset and scale from
            // RefreshStages.
            markersLayer = new MarkersLayer(
                new MarkersLayer.RealToScaledPointConverter(RealToScaledWithOffset), 
                new MarkersLayer.RealToScaledValueConverter(RealToScaledX), 
                new MarkersLayer.RealToScaledValueConverter(RealToScaledY), 
                new MarkersLayer.RealToScaledValueConverter(RealToScaledWithXoffset), 
                new MarkersLayer.RealToScaledValueConverter(RealToScaledWithYoffset), 
                new MarkersLayer.RealToScaledPointConverter(RealToScaledWithOffsetNoResize));

            Children.Add(markersLayer);
        }

        /// <summary>
        /// Stages are refreshed before the base implementation runs, so whatever the base does next
        /// already sees aligned stages.
        /// </summary>
        protected override void RaiseViewportGeometryChanged()
        {
            RefreshStages();
            base.RaiseViewportGeometryChanged();
        }

        private void RefreshStages()
        {
            RefreshGlowStage();
            RefreshBackStage();
            RefreshDrawingStage();
            RefreshFrontStage();
            RefreshMarkersLayer();
        }
            
        private void RefreshGlowStage()
        {
            if (glowStage != null)
            {
                // Clip corners are passed unscaled along with the resize factors, and each stage
                // scales them itself; GlowStage, for one, multiplies both points by the factors.
                glowStage.SetClip(NW, SE, resizeScaleX, resizeScaleY);
                glowStage.SetOffsetAndScale(
                    Xoffset, 
                    Yoffset, 
                    Scale, 
                    resizeScaleX, 
                    resizeScaleY);
            }
        }

        private void RefreshBackStage()
        {
            if (backStage != null)
            {
                // The back stage is sized to the scaled visible area instead of being clipped.
                // InvalidateVisual then makes WPF render it again with the new size and transform.
                backStage.Width = ScaledVisibleWidth;
                backStage.Height = ScaledVisibleHeight;

                backStage.SetOffsetAndScale(
                    Xoffset, 
                    Yoffset, 
                    Scale, 
                    resizeScaleX, 
                    resizeScaleY);

                backStage.InvalidateVisual();
            }
        }

        private void RefreshDrawingStage()
        {
            if (drawingStage != null)
            {
                drawingStage.SetClip(NW, SE, resizeScaleX, resizeScaleY);
                drawingStage.SetOffsetAndScale(
                    Xoffset, 
                    Yoffset,
                    Scale, 
                    resizeScaleX, 
                    resizeScaleY);
            }
        }

        private void RefreshFrontStage()
        {
            if (frontStage != null)
            {
                frontStage.SetClip(NW, SE, resizeScaleX, resizeScaleY);
                frontStage.SetOffsetAndScale(
                    Xoffset, 
                    Yoffset, 
                    Scale, 
                    resizeScaleX, 
                    resizeScaleY);
            }
        }

        private void RefreshMarkersLayer()
        {
        }

        public void DrawFullScene(ref BitmapSource source, out double width, out double height, int index)
        {
            // With a real frame size set, 800 x 600 and factors of 0.5 give an output of 400 x
            // 300. The bitmap later truncates to whole pixels, so 400.7 becomes 400.
            if (frameRealSize != Size.Empty)
            {
                width = originalWidth*resizeScaleX;
                height = originalHeight*resizeScaleY;
            }
            else
            {
                width = originalWidth;
                height = originalHeight;
            }

            BlurEffect blurRedEffect = new BlurEffect();

            // Set the Radius of the blur
            blurRedEffect.Radius = 5;

            // Set the Smoothing function for the edge
            blurRedEffect.KernelType = KernelType.Gaussian;

            // Create a container for the effect
            DrawingVisual dv = new DrawingVisual();
            // The blur goes on twice: on the drawing and on the visual that holds it (a pushed
            // BitmapEffect is ignored since WPF 4).
            dv.Effect = blurRedEffect;
            ContainerVisual blurredTwice = new ContainerVisual();
            blurredTwice.Children.Add(dv);
            blurredTwice.Effect = blurRedEffect;

            // Render the text and graphics
            using (DrawingContext dc = dv.RenderOpen())
            {
                // Both stages draw into one context with the background first, so drawing content
                // lands on top.
                backStage.DrawStage(dc, width, height);
                drawingStage.DrawStage(dc, index);
            }

            // Create a bitmap
            source = new RenderTargetBitmap(
                (Int32)width,
                (Int32)height,
                96d,
                96d,
                PixelFormats.Pbgra32);

            (source as RenderTargetBitmap).Render(blurredTwice);
            dv = null;
        }

        /// <summary>
        /// Renders only the visible rectangle into a 96 DPI bitmap, optionally over a drop shadow
        /// on a larger canvas.
        /// </summary>
        public BitmapSource DrawVisibleScene(bool addShadow)
        {
            Rect rect = GetCurrentRect();
            // The size comes from frameRealSize when it is set, otherwise from the visible rect,
            // rounded to whole pixels; for example, 320.6 x 240.4 gives 321 x 240.
            int imHeight = frameRealSize == Size.Empty? (int)Math.Round(rect.Height): (int)Math.Round(frameRealSize.Height);
            int imWidth = frameRealSize == Size.Empty ? (int)Math.Round(rect.Width) : (int)Math.Round(frameRealSize.Width);
            DrawingVisual dv = new DrawingVisual();

            // Render the text and graphics
            using (DrawingContext dc = dv.RenderOpen())
            {
                if (addShadow)
                {
                    PictureShadow.DrawShadowOnContext(dc, imWidth, imHeight);
                }

                if (!frameRealSize.IsEmpty)
                {
                    // Transforms are pushed outermost first: scale, then offset, then clip, so the
                    // clip rect is in unscaled background coordinates. The scale is popped under
                    // the same test so the stack stays balanced.
                    dc.PushTransform(new ScaleTransform(resizeScaleX, resizeScaleY));
                }

                dc.PushTransform(new TranslateTransform(Xoffset, Yoffset));
                dc.PushClip(new RectangleGeometry(rect));
                backStage.DrawStage(dc);
                dc.Pop();
                dc.Pop();

                if (!frameRealSize.IsEmpty)
                {
                    dc.Pop();
                }


                // Translation must be scaled
                dc.PushTransform(new TranslateTransform(Xoffset * resizeScaleX, Yoffset * resizeScaleY));

                // and so do dimensions
                dc.PushClip(
                    new RectangleGeometry(
                    new Rect(rect.Left*resizeScaleX, rect.Top*resizeScaleY, rect.Width*resizeScaleX, rect.Height*resizeScaleY)));
                // No scale is pushed for this stage, so with resizeScaleX at 0.5 an offset of 40
                // becomes 20, and the clip is halved the same way.
                drawingStage.DrawStage(dc, -1);
                dc.Pop();
                dc.Pop();
            }

            // Create a bitmap
            if (addShadow)
            {
                // The extra 30 x 35 pixels and the 15,15 shift, which moves the shadow too, leave
                // margins of 15 on the left, top and right and 20 at the bottom.
                imWidth += 30;
                imHeight += 35;
                dv.Transform = new TranslateTransform(15, 15);
            }

            RenderTargetBitmap bmp = new RenderTargetBitmap(
                imWidth,
                imHeight,
                96d,
                96d,
                PixelFormats.Pbgra32);

            bmp.Render(dv);
            dv = null;

            return bmp;
        }

        public void DeleteAll(Garsatra.Editor.Controller.EditorController context)
        {
            drawingStage.DeleteAll(context);
        }

        public void ClearAll()
        {
            // The back stage and the markers layer keep their contents.
            glowStage.Clear();
            drawingStage.Clear();
            frontStage.Clear();
        }

        /// <summary>
        /// A soft change freezes the drawing stage's cache before the refresh. A hard change
        /// unfreezes it and calls RedrawCached only after RaiseViewportGeometryChanged, so the
        /// redraw runs once every stage has the new offset and scale.
        /// </summary>
        protected override void ImplementSizeChanged(bool hard)
        {
            if (hard)
            {
                drawingStage.UnfreezeCache();
            }
            else
            {
                drawingStage.FreezeCache();
            }

            RaiseViewportGeometryChanged();

            if (hard)
            {
                drawingStage.RedrawCached();
            }
        }
    }
}
