/*
 * Draws editor buttons from three bitmap slices: a left cap, a stretchable center, and a right cap
 * or border line. One prerendered drawing is cached per button state. updateCache steps through
 * every state, setting ButtonState for each so drawCache picks that state's images, and OnRender
 * then replays the drawing for the current state. Mouse enter and leave toggle between Active and
 * Hovered. A captured left press shows Stroke until the release restores the earlier state.
 * Subclasses override drawCache to draw over the base slices, so whatever they add is cached per
 * state too.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Garsatra.Editor.View.Buttons
{
    public class MSEditorButton : BaseButton
    {
        /// <summary>
        /// Drawing state read by OnRender and drawCache. The ButtonPropState dependency property
        /// copies into it through its callback, but the mouse handlers write only this field and
        /// leave the property unchanged.
        /// </summary>
        protected MSButtonState ButtonState;

        public static readonly DependencyProperty ButtonStateProperty =
                  DependencyProperty.Register("ButtonPropState", typeof(MSButtonState), typeof(MSEditorButton),
                      new PropertyMetadata(MSButtonState.Active, Handle_StateChangedCallback));

        public static readonly DependencyProperty IsStrokableProperty =
            DependencyProperty.Register("IsStrokable", typeof(bool), typeof(MSEditorButton),
                new FrameworkPropertyMetadata
                    (true));

        /// <summary>
        /// Changing IsBlue rebuilds the cache only once the control is initialized, because
        /// OnInitialized builds it in any case. AffectsRender then triggers the redraw.
        /// </summary>
        public static readonly DependencyProperty IsBlueProperty =
            DependencyProperty.Register("IsBlue", typeof(bool), typeof(MSEditorButton),
                new FrameworkPropertyMetadata
                    (false,
                        FrameworkPropertyMetadataOptions.AffectsRender,
                        (d, e) => { MSEditorButton b = (MSEditorButton)d; if (b.IsInitialized) b.updateCache(); }));
         

        public static void Handle_StateChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MSEditorButton).ButtonState = (MSButtonState)e.NewValue;
            (d as MSEditorButton).InvalidateVisual();
        }

        public MSButtonState ButtonPropState
        {
            get { return (MSButtonState)GetValue(ButtonStateProperty); }
            set { SetValue(ButtonStateProperty, value);}
        }

        public bool IsStrokable
        {
            get { return (bool)GetValue(IsStrokableProperty); }
            set { SetValue(IsStrokableProperty, value); }
        }

        public bool IsBlue
        {
            get { return (bool)GetValue(IsBlueProperty); }
            set { SetValue(IsBlueProperty, value); }
        }

        /// <summary>
        /// Plain field, not a dependency property. Setting it does not rebuild the cache, so a new
        /// position shows only after the next updateCache.
        /// </summary>
        private MSButtonPosInGroup groupPosition;
        public MSButtonPosInGroup GroupPosition
        {
            get { return groupPosition; }
            set { groupPosition = value; }
        }

        public MSEditorButton()
            : base()
        {
            ButtonState = MSButtonState.Active;
            // Clips drawing to the button's bounds.
            base.ClipToBounds = true;
        }

        protected DrawingVisual[] _cachedImages;
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The cache is built here rather than in the constructor, so sizes set in markup are
            // already applied.
            updateCache();
        }

        /// <summary>
        /// State to restore on release, saved when a captured press switches the button to Stroke.
        /// </summary>
        private MSButtonState prevState;
        private bool stroke = false;
        protected override void OnMouseEnter(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            if (ButtonState == MSButtonState.Active)
            {
                ButtonState = MSButtonState.Hovered;
                this.InvalidateVisual();
            }
        }
        protected override void OnMouseLeave(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            if (ButtonState == MSButtonState.Hovered)
            {
                ButtonState = MSButtonState.Active;
                this.InvalidateVisual();
            }
        }

        private bool isCaptured = false;
        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);

            // Capturing the mouse keeps the release coming to this control even if the pointer
            // leaves, so Stroke gets undone. If capture fails, the state is left alone.
            isCaptured = this.CaptureMouse();
            if (isCaptured)
            {
                this.stroke = true;

                prevState = ButtonState;
                ButtonState = MSButtonState.Stroke;
                this.InvalidateVisual();
            }
        }

        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonUp(e);
            if (isCaptured)
            {
                this.ReleaseMouseCapture();
            }
            if (this.stroke)
            {
                this.stroke = false;

                ButtonState = prevState;
                this.InvalidateVisual();
            }

        }

        protected override void OnRender(DrawingContext dc)
        {
            if (!IsStrokable)
            {
                //кнопки, применяемые к текущему объекту не кэшируются и будут все время обновляться
                updateCache();
            }
            
            // Nothing is drawn until the cache exists.
            if(_cachedImages == null)
            {
                return;
            }

            // Indexed by the enum's numeric value, matching the slots that updateCache fills.
            DrawingVisual cachedImage = _cachedImages[(int)ButtonState];
            
            dc.DrawDrawing(cachedImage.Drawing);
        }

        protected virtual void drawCache(DrawingContext dc, Rect rect)
        {
            // Below 6 pixels wide or high there is no room for the two 3-pixel caps, so a fixed 10
            // by 22 rect is used instead.
            if (rect.Width < 6 || rect.Height < 6)
            {
                rect = new Rect(0,0,10,22);
            }
            // The transparent fill covers the whole rect, so the cached drawing spans the full
            // button area even where the slices leave gaps.
            dc.DrawRectangle(Brushes.Transparent, new Pen(), rect);


            string leftImageName = "btnEditor_left";
            string centerImageName = "btnEditor_center";
            string rightImageName = "btnEditor_right";

            // Each image name is a base name plus a state suffix. Stroke switches to the separate
            // bottom images only when IsStrokable is set; otherwise it keeps the unsuffixed
            // images, as Active and Inactive do.
            switch (ButtonState)
            {
                case MSButtonState.Hovered:
                    leftImageName += "Hovered";
                    centerImageName += "Hovered";
                    rightImageName += "Hovered";
                    break;
                case MSButtonState.Pressed:
                    leftImageName += "Pressed";
                    centerImageName += "Pressed";
                    rightImageName += "Pressed";
                    break;
                case MSButtonState.Stroke:
                    if (IsStrokable)
                    {
                        leftImageName = "Bottom_Left_Stroke";
                        centerImageName = "Bottom_Center_Stroke";
                        rightImageName = "Bottom_Right_Stroke";
                    }
                    break;
                default:
                    break;
            }

            // IsBlue overrides every state with the pressed images.
            if(IsBlue)
            {
                leftImageName = "btnEditor_leftPressed";
                centerImageName = "btnEditor_centerPressed";
                rightImageName = "btnEditor_rightPressed";
            }

            Rect imageLeftRect = Rect.Empty;
            Rect imageRightRect = Rect.Empty;
            Rect imageCenterRect = Rect.Empty;

            // Example for a 40 by 22 AllRound button: left cap (0,0,3,22), center (3,0,34,22),
            // right cap (37,0,3,22). Left and Center replace the right cap with a 1-pixel border
            // line, inset one pixel at top and bottom. Center and Right have no left cap.
            switch(GroupPosition)
            {
                case MSButtonPosInGroup.AllRound:
                    imageLeftRect = new Rect(0, 0, 3, rect.Height);
                    imageCenterRect = new Rect(3, 0, rect.Width - 6, rect.Height);
                    imageRightRect = new Rect(rect.Width - 3, 0, 3, rect.Height);
                    break;
                case MSButtonPosInGroup.Left:
                    imageLeftRect = new Rect(0, 0, 3, rect.Height);
                    imageCenterRect = new Rect(3, 0, rect.Width - 3, rect.Height);
                    imageRightRect = new Rect(rect.Width - 1, 1, 1, rect.Height - 2);
                    rightImageName = "btnEditor_border";
                    break;
                case MSButtonPosInGroup.Center:
                    imageLeftRect = Rect.Empty;
                    imageCenterRect = new Rect(0, 0, rect.Width, rect.Height);
                    imageRightRect = new Rect(rect.Width - 1, 1, 1, rect.Height - 2);
                    rightImageName = "btnEditor_border";
                    break;
                case MSButtonPosInGroup.Right:
                    imageLeftRect = Rect.Empty;
                    imageCenterRect = new Rect(0, 0, rect.Width - 3, rect.Size.Height);
                    imageRightRect = new Rect(rect.Width - 3, 0, 3, rect.Height);
                    break;
            }

            // Any exception here, such as a missing image, ends drawing silently and skips the
            // remaining slices.
            try
            {
                ImageSource image = MSImageFixer.imageNamed("Buttons/Images/Generic/" + leftImageName + ".png");
                dc.DrawImage(image, imageLeftRect);

                image = MSImageFixer.imageNamed("Buttons/Images/Generic/" + centerImageName + ".png");
                dc.DrawImage(image, imageCenterRect);

                image = MSImageFixer.imageNamed("Buttons/Images/Generic/" + rightImageName + ".png");
                dc.DrawImage(image, imageRightRect);
            }
            catch { }
        }

        protected virtual void updateCache()
        {
            // drawCache reads ButtonState, so the field is stepped through each state and restored
            // afterwards.
            MSButtonState currentState = ButtonState;

            _cachedImages = new DrawingVisual[5];

            // Fills one slot per state, starting at Inactive and stopping when the numeric value
            // reaches the array length of 5.
            for (MSButtonState state = MSButtonState.Inactive; (int)state < _cachedImages.Length; ++state)
			{
                ButtonState = state;
			    _cachedImages[(int)state] = new DrawingVisual();
                RenderOptions.SetBitmapScalingMode(_cachedImages[(int)state], BitmapScalingMode.HighQuality);
                using (DrawingContext context = _cachedImages[(int)state].RenderOpen())
                {
                    // Uses Width and Height when they are set, otherwise the laid-out ActualWidth
                    // and ActualHeight, rounded to whole pixels. For example, an ActualWidth of
                    // 39.6 gives 40.
                    drawCache(context, new Rect(0, 0,
                        Math.Round(double.IsNaN(this.Width) ? this.ActualWidth : this.Width),
                        Math.Round(double.IsNaN(this.Height) ? this.ActualHeight : this.Height)));
                }
			}

            ButtonState = currentState;
        }
    }
}
