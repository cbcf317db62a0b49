/*
 * Editable text shape with a caret. Keystrokes are turned into characters through the Win32
 * keyboard APIs, and the text is kept in thetext with a caret index in position. Every text change
 * rebuilds the FormattedText through TextChanged, which also recomputes drawingOrigin from
 * realOrigin and the anchor. The caret is drawn on the MarkersLayer from the bounds of one
 * character's highlight box. A DispatcherTimer makes it blink while the shape is open, between
 * Open and Close. CreateTextBox or ReadStateFromXML must run before StartEditing, because they
 * create the pens and the timer. Close records an undo command when the text changed.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Garsatra.Editor.Controller;
using Garsatra.Editor.Controller.Commands;
using Garsatra.Editor.Parameters;
using Garsatra.Editor.View;
using Garsatra.Files;
using Garsatra.Editor.View.ProjectorComponents;
using Garsatra.GoogleAnalytics;
using Garsatra.Logs;
using System.Windows.Threading;

namespace Garsatra.Editor.Shapes
{
  public class TextShape : Shape
  {
    /// <summary>
    /// Selects how PrepareFormattedText derives drawingOrigin and the line alignment from
    /// realOrigin.
    /// </summary>
    public enum TextAnchor { TopLeft, MiddleLeft, MiddleTop, MiddleBottom, MiddleRight };

    #region key-converting machinery
    /// <summary>
    /// Modes for MapVirtualKey; GetCharFromKey uses only the virtual-key-to-scan-code mode.
    /// </summary>
    public enum MapType : uint
    {
      MAPVK_VK_TO_VSC = 0x0,
      MAPVK_VSC_TO_VK = 0x1,
      MAPVK_VK_TO_CHAR = 0x2,
      MAPVK_VSC_TO_VK_EX = 0x3,
    }

    /// <summary>
    /// Win32 call that turns a virtual key, a scan code and a 256-byte keyboard state into
    /// characters written to the buffer.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("user32.dll")]
    public static extern int ToUnicode(uint wVirtKey, uint wScanCode, byte[] lpKeyState, [System.Runtime.InteropServices.Out, System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)]
            System.Text.StringBuilder pwszBuff, int cchBuff, uint wFlags);
    [System.Runtime.InteropServices.DllImport("user32.dll")]
    public static extern bool GetKeyboardState(byte[] lpKeyState);
    [System.Runtime.InteropServices.DllImport("user32.dll")]
    public static extern uint MapVirtualKey(uint uCode, MapType uMapType);
    #endregion

    /// <summary>
    /// True between Open and Close; it gates key handling and caret drawing.
    /// </summary>
    private bool isOpened = false;
    private bool doDrawFrame = false;
    /// <summary>
    /// A fill with alpha 1 is almost invisible, but it still paints an area, so WPF hit testing
    /// counts the whole highlight box and not only the glyphs.
    /// </summary>
    private Brush transparentBrush;

    /// <summary>
    /// Text as it was when Open ran; Close compares against it to decide whether to record an undo
    /// step.
    /// </summary>
    string oldText = "";
    protected string thetext = "";

    private EditorController context;
    protected MarkersLayer frameStage = null;
    private bool frameDrawn = false;
    /// <summary>
    /// Caret index, from 0 to thetext.Length; new characters are inserted here.
    /// </summary>
    protected int position = 0;

    protected FormattedText formtext = null; // текст для прорисовки на экран
    Pen outliningPen;                        // цвет контура
    Point drawingOrigin;                     // координата(e) текста
    protected Point realOrigin;              // реальная координата(e) текста

    protected TextAnchor anchor;
    /// <summary>
    /// Caret endpoints in transformed drawing coordinates, computed by SetCursorPosition and passed
    /// to frameStage.ShowCursor.
    /// </summary>
    private Point cursorBottom;
    private Point cursorTop;
    private Point outlineBottom;
    private Point outlineTop;
    /// <summary>
    /// When true, CreateTextBox raises the origin by half the text size; with realWidth 4, TextSize
    /// is 14 and the origin moves up 7.
    /// </summary>
    protected bool AlignWithTextSize = true;
    private Pen cursorMain;
    private Pen cursorOutline;
    private bool isCursorDrawn = false;
    private DispatcherTimer timer = null;
    /// <summary>
    /// Lets RefreshCursorPosition restart the blink only while editing.
    /// </summary>
    private bool isTimerRunning = false;

    public TextShape(ShapeParameters pars, double scale, double scaleX, double scaleY, EditorController controller, uint shapeid, MarkersLayer stageForFrame)
      : base(pars, scale, scaleX, scaleY, shapeid)
    {
      context = controller;
      frameStage = stageForFrame;
      transparentBrush = new SolidColorBrush(Color.FromArgb(1, 255, 255, 255));
      // Only this constructor reports a draw event to the analytics provider.
      AddToGoogleAnalytics();
    }

    public TextShape(ShapeParameters pars, double realWidth, EditorController controller, uint shapeid, bool useRealWidth, MarkersLayer stageForFrame)
      : base(pars, realWidth, shapeid, useRealWidth)
    {
      context = controller;
      frameStage = stageForFrame;
      transparentBrush = new SolidColorBrush(Color.FromArgb(1, 255, 255, 255));
    }

    public override string ToString()
    {
      return "text";
    }
    protected override void AddToGoogleAnalytics()
    {
      GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("editor", ToString(), "draw");
    }

    #region text-related
    public override bool NeedText
    {
      get { return true; }
    }

    public string Text
    {
      get { return thetext; }
      // Every assignment rebuilds formtext, so callers must set Text before computing caret
      // geometry from it.
      set { thetext = value; TextChanged(); }
    }

    public override bool IsOpened
    {
      get { return isOpened; }
    }

    public override void ForceModificationCheck(ModifierKeys mods)
    {
    }

    /// <summary>
    /// Text is rebuilt first, because the caret position is measured on the new formatted text.
    /// </summary>
    protected override void ShapePropertiesChanged()
    {
      TextChanged();
      CreatePens();
      RefreshCursorPosition(position);
    }

    public override Cursor OverCursor
    {
      get { return isOpened ? Cursors.IBeam : Cursors.SizeAll; }
    }

    public void SetText(string newText)
    {
      Text = newText;
      // Places the caret after the last character.
      position = newText.Length;
      RefreshCursorPosition(position);
      Redraw();
    }

    public override void CreateShape(Point position, ModifierKeys mods, double currentscale, GlowStage glowLayer)
    {
      // Uses the current anchor field, which is TopLeft unless a subclass set it.
      CreateTextBox(position, anchor);
      Open(position);
    }

    public override void OnceClick(Point pos, ModifierKeys mods)
    {
      FindBestPosition(pos);
      RefreshCursorPosition(position);
      Redraw();
    }

    public override void KeyDown(Key key, ModifierKeys mods)
    {
      if (isOpened)
        KeyPress(key, mods);
    }

    /// <summary>
    /// An empty text counts as not completed.
    /// </summary>
    public override bool IsCompleted()
    {
      return Text != "";
    }

    public override void Open(Point position)
    {
      // Snapshot taken before editing starts, so Close can tell whether anything changed.
      oldText = Text;
      isOpened = true;
      FindBestPosition(position);
      StartEditing();
    }

    public override void Close(bool write)
    {
      // A second Close is ignored, so no duplicate history entry or cursor release happens.
      if (!isOpened)
        return;
      StopEditing();
      isOpened = false;
      // Nothing is recorded when write is false or the text is unchanged.
      if (write && oldText != Text)
      {
        context.AddCommandToHistory(new TextSetCommand(this, oldText, Text));
      }
      Redraw();
    }

    /// <summary>
    /// Moves the caret to the character boundary nearest a click. The click is mapped through the
    /// resize transform so it shares the drawing coordinates. The distance is measured to the left
    /// edge of each character box, and to the right edge of the last box for the end position. For
    /// "ab", a click just right of 'b' is nearest that right edge and gives position 2. On empty
    /// text the caret is left unchanged.
    /// </summary>
    private void FindBestPosition(Point pos)
    {
      if (resizeTransform != null)
      {
        pos = resizeTransform.Transform(pos);
      }
      if (thetext.Length == 0)
        return;

      // Index 0 seeds the best distance, so the loop starts at 1.
      double bestDist = GetDistWithPositionFromLeft(pos, 0);
      int bestPos = 0;
      for (int i = 1; i < thetext.Length; i++)
      {
        double dist = GetDistWithPositionFromLeft(pos, i);
        if (dist < bestDist)
        {
          bestDist = dist;
          bestPos = i;
        }
      }
      double endDist = GetDistWithPositionFromRight(pos, thetext.Length - 1);
      if (endDist < bestDist)
      {
        bestDist = endDist;
        bestPos = thetext.Length;
      }
      position = bestPos;
    }

    /// <summary>
    /// Squared distance from the click to the middle of a character box's left edge; only
    /// comparisons are made, so no square root is taken. Returns 0 when there is no formatted text,
    /// which makes every candidate tie and leaves the result at 0.
    /// </summary>
    private double GetDistWithPositionFromLeft(Point position, int index)
    {
      if (formtext == null)
        return 0;
      Point origin = resizeTransform != null ? resizeTransform.Transform(drawingOrigin) : drawingOrigin;
      Rect box = formtext.BuildHighlightGeometry(origin, index, 1).Bounds;
      double dx = box.Left - position.X;
      double dy = (box.Top + box.Bottom) / 2 - position.Y;
      return dx * dx + dy * dy;
    }

    private double GetDistWithPositionFromRight(Point position, int index)
    {
      if (formtext == null)
        return 0;
      Point origin = resizeTransform != null ? resizeTransform.Transform(drawingOrigin) : drawingOrigin;
      Rect box = formtext.BuildHighlightGeometry(origin, index, 1).Bounds;
      double dx = box.Right - position.X;
      double dy = (box.Top + box.Bottom) / 2 - position.Y;
      return dx * dx + dy * dy;
    }

    public Point RealOrigin { get { return realOrigin; } set { realOrigin = value; } }

    /// <summary>
    /// Starts a new, empty text box at the given point. It sets the origin and anchor, clears the
    /// text, creates the pens and the caret, and prepares the timer.
    /// </summary>
    public void CreateTextBox(Point origin, TextAnchor textAnchor)
    {
      realOrigin = origin;
      if (AlignWithTextSize)
      {
        realOrigin.Y -= TextSize / 2;
      }
      anchor = textAnchor;
      Text = ""; CreatePens();
      SetCursorPosition();
      PrepareCursorTimer();
    }
    protected void CreatePens()
    {
      // The outline is thinner than the nominal width: realWidth 6.5 gives 5.
      double width = realWidth / 1.3;
      if (resizeTransform != null)
      {
        width = realWidth / 1.3 * realWidthFractor;
      }
      Color colr = parameters.ShapeColor;
      // The sum of R, G and B is at most 765; above 720 the colour is almost white, so the outline
      // turns black. For example, (250,240,235) sums to 725 and gets a black outline.
      int brightness = colr.R + colr.G + colr.B;
      if (brightness > 720)
        outliningPen = new Pen(Brushes.Black, width);
      else
        outliningPen = new Pen(Brushes.White, width);
      outliningPen.StartLineCap = PenLineCap.Round;
      outliningPen.EndLineCap = PenLineCap.Round;
      outliningPen.LineJoin = PenLineJoin.Round;

      cursorMain = new Pen(Brushes.Black, 1);
      cursorOutline = new Pen(new SolidColorBrush(Color.FromArgb(80, 255, 255, 255)), 3);
    }
    protected void PrepareCursorTimer()
    {
      timer = new DispatcherTimer();
      // 5,000,000 ticks of 100 ns make 0.5 s, so the caret toggles twice a second.
      timer.Interval = new TimeSpan(5000000);
      timer.Tick += Handle_TimerTick;
    }

    public void StartEditing()
    {
      frameStage.CreateCursor(this);
      RefreshCursorPosition(position);
      StartBlinking();
    }
    public void StopEditing()
    {
      StopBlinking();
      frameStage.ReleaseCursor(this);
    }
    /// <summary>
    /// Handles navigation and editing keys first. Shift+Insert and Ctrl+V paste the clipboard text
    /// one character at a time through AddSymbol, so the same filter applies to pasted text. If the
    /// paste fails, the error is logged and nothing is inserted. Any other key inserts its
    /// character.
    /// </summary>
    public void KeyPress(Key key, ModifierKeys mods)
    {
      // Computed before the key checks, though only the last branch uses it.
      char ch = GetCharFromKey(key);

      if (key == Key.Left)
      {
        MoveCursor(-1);
        return;
      }
      if (key == Key.Right)
      {
        MoveCursor(+1);
        return;
      }
      if (key == Key.Delete)
      {
        DeleteSymbol();
        return;
      }
      if (key == Key.Up)
      {
        MoveCursorUp();
        return;
      }
      if (key == Key.Down)
      {
        MoveCursorDown();
        return;
      }
      if (key == Key.Back)
      {
        BackSpace();
        return;
      }
      if (key == Key.Home)
      {
        MoveCursorHome();
        return;
      }
      if (key == Key.End)
      {
        MoveCursorEnd();
        return;
      }
      if (((key == Key.Insert) && ((mods & ModifierKeys.Shift) == ModifierKeys.Shift))
          || ((key == Key.V) && ((mods & ModifierKeys.Control) == ModifierKeys.Control)))
      {
        try
        {
          if (Clipboard.ContainsText())
          {
            string str = Clipboard.GetText();
            foreach (char smb in str)
            {
              AddSymbol(smb);
            }
          }
          return;
        }
        catch (Exception ex)
        {
          Logger.Instance.WriteExceptionToLog("TextShape.KeyPress", ex);
        }
      }
      else if (ch != ' ' || key == Key.Space)  
        AddSymbol(ch);
    }

    /// <summary>
    /// Rescaling needs new pen widths and a new font size; failures are logged rather than thrown
    /// into the caller.
    /// </summary>
    protected override void ImplementResizeScaleChanged()
    {
      try
      {
        CreatePens();
        TextChanged();
      }
      catch (Exception e)
      {
        Logger.Instance.WriteExceptionToLog("TextShape.ImplementResizeScaleChanged", e);
      }      
    }

    protected virtual void TextChanged()
    {
      formtext = PrepareFormattedText(thetext);
    }
    private void AddSymbol(char newSymbol)
    {
      // Accepts printable characters and '\r', which the caret-movement code treats as the line
      // break; tab, backspace and other control characters are dropped.
      if (newSymbol >= ' ' || newSymbol == '\r')
      {
        // Setting Text before SetCursorPosition lets the caret be measured on the updated
        // formatted text.
        Text = thetext.Insert(position, newSymbol.ToString());
        position++;
        SetCursorPosition();
        RaiseNeedRedraw();
      }
    }

    private void DeleteSymbol()
    {
      // Deletes the character after the caret; the caret index stays the same.
      if (position >= 0 && position < thetext.Length)
      {
        Text = thetext.Remove(position, 1);
        SetCursorPosition();
        RaiseNeedRedraw();
      }
    }
    private void BackSpace()
    {
      // Deletes the character before the caret and moves the caret back one place.
      if (position > 0 && position <= thetext.Length)
      {
        Text = thetext.Remove(position - 1, 1);
        position--;
        SetCursorPosition();
        RaiseNeedRedraw();
      }
    }
    private void MoveCursor(int dpos)
    {
      int newPos = position + dpos;
      // Clamped to the text: moving left from 0 stays at 0, and moving right from the end stays at
      // Length.
      if (newPos < 0) newPos = 0;
      if (newPos > thetext.Length) newPos = thetext.Length;
      RefreshCursorPosition(newPos);
    }
    private void CorrectPoint(ref Point point)
    {
    }

    /// <summary>
    /// The font size is 3.5 times the (scaled) width; realWidth 4 gives 14.
    /// </summary>
    protected virtual double TextSize { get { return (resizeTransform != null ? realWidth * realWidthFractor : realWidth) * 3.5; } }

    /// <summary>
    /// Builds Tahoma bold text at TextSize in the shape's brush. As a side effect it overwrites
    /// drawingOrigin, the top-left of the layout. MiddleLeft and MiddleRight lift the origin by
    /// half the text height, so realOrigin sits at the vertical middle. MiddleBottom lifts it by
    /// the full height, so realOrigin is the bottom: with height 20 and realOrigin (100,50),
    /// drawingOrigin becomes (100,30).
    /// </summary>
    private FormattedText PrepareFormattedText(string lines)
    {
      FormattedText ret = new FormattedText(lines, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                          new Typeface(new FontFamily("Tahoma"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), TextSize, parameters.ShapeBrush);
      switch (anchor)
      {
        case TextAnchor.TopLeft:
          drawingOrigin = realOrigin;
          ret.TextAlignment = TextAlignment.Left;
          break;
        case TextAnchor.MiddleTop:
          drawingOrigin = realOrigin;
          ret.TextAlignment = TextAlignment.Center;
          break;
        case TextAnchor.MiddleLeft:
          drawingOrigin = realOrigin;
          drawingOrigin.Y -= ret.Height / 2;
          ret.TextAlignment = TextAlignment.Left;
          break;
        case TextAnchor.MiddleBottom:
          drawingOrigin = realOrigin;
          drawingOrigin.Y -= ret.Height;
          ret.TextAlignment = TextAlignment.Center;
          break;
        case TextAnchor.MiddleRight:
          drawingOrigin = realOrigin;
          drawingOrigin.Y -= ret.Height / 2;
          ret.TextAlignment = TextAlignment.Right;
          break;
      }
      return ret;
    }
    #endregion

    #region Drawing

    /// <summary>
    /// Draws the text, sets or releases the selection frame, and shows or hides the caret, all at
    /// the resize-transformed origin.
    /// </summary>
    protected override void DrawMainOnContext(DrawingContext dc)
    {
      Point origin = resizeTransform != null ? resizeTransform.Transform(drawingOrigin) : drawingOrigin;
      if (formtext != null)
      {
        Geometry textGeometry = formtext.BuildGeometry(origin);
        Geometry highlightGeometry = formtext.BuildHighlightGeometry(origin);
        Rect bounds = textGeometry.Bounds;
        // Empty text has empty bounds, so the frame is not touched here; the check further down
        // still releases it.
        if (bounds != Rect.Empty)
        {
          // Pads the frame by a quarter of the text size on every side: TextSize 14 adds 3.5 on
          // each side and 7 to each dimension.
          bounds.X -= TextSize / 4;
          bounds.Y -= TextSize / 4;
          bounds.Width += TextSize / 2;
          bounds.Height += TextSize / 2;
       
          dc.DrawGeometry(transparentBrush, null, highlightGeometry);

          if (doDrawFrame)
          {
            frameDrawn = true;
            frameStage.SetFrameNoResize(this, bounds.TopLeft, bounds.BottomRight);
          }
          else if (frameDrawn)
          {
            frameStage.ReleaseFrame(this);
            frameDrawn = false;
          }
        }
        // With a shadow, the outline is drawn first as a shadow shifted down by realWidthFractor,
        // and then as the real outline. The fill is drawn again on top because a pen is centred on
        // the geometry edge, and its inner half would otherwise eat into the letters.
        if (parameters.HasShadow)
        {
          dc.PushTransform(new TranslateTransform(0, 1 * realWidthFractor));
          Pen outlineShadowPen = new Pen(Tools.ShapeShadowBrush(), outliningPen.Thickness);
          outlineShadowPen.StartLineCap = PenLineCap.Round;
          outlineShadowPen.EndLineCap = PenLineCap.Round;
          outlineShadowPen.LineJoin = PenLineJoin.Round;
          dc.DrawGeometry(null, outlineShadowPen, textGeometry);
          dc.Pop();

          dc.DrawGeometry(parameters.ShapeBrush, outliningPen, textGeometry);

          dc.DrawGeometry(parameters.ShapeBrush, null, textGeometry);
        }
        else
          dc.DrawText(formtext, origin);

        // Also releases the frame when the text is empty, which the bounds branch above skips.
        if (!doDrawFrame && frameDrawn)
        {
          frameStage.ReleaseFrame(this);
          frameDrawn = false;
        }

        #region cursor drawing
        // The caret is drawn by the frame layer, not on this context; isCursorDrawn flips with the
        // timer to make it blink.
        if (isOpened)
        {
          if (isCursorDrawn)
          {
            frameStage.ShowCursor(this, cursorTop, cursorBottom);
          }
          else
          {
            frameStage.HideCursor(this);
          }
        }
        #endregion
      }
    }
    /// <summary>
    /// The glow is the text geometry filled with a glow colour derived from the shape colour.
    /// </summary>
    protected override void DrawGlowedOnContext(DrawingContext dc)
    {
      Point origin = resizeTransform != null ? resizeTransform.Transform(drawingOrigin) : drawingOrigin;
      if (formtext != null)
      {
        Geometry textGeometry = formtext.BuildGeometry(origin);

        Brush br = new SolidColorBrush(Tools.GetGlowColor(parameters.ShapeColor));
        dc.DrawGeometry(br, null, textGeometry);
      }
    }

    #region temporary move
    public override void SetNewTemporaryPosition(double Xoffset, double Yoffset)
    {
      base.SetNewTemporaryPosition(Xoffset, Yoffset);
      // The frame and caret layer is shifted by the same offset, so it follows the text while it
      // is dragged.
      frameStage.SetOffset(this, Xoffset, Yoffset);
    }
    public override void ApplyRealOffset(double realXoffset, double realYoffset)
    {
      // The temporary layer offset is dropped before the origin absorbs the real offset; the text
      // and caret are then rebuilt at the new place.
      frameStage.ReleaseOffset(this);
      realOrigin.X += realXoffset;
      realOrigin.Y += realYoffset;
      TextChanged();
      RefreshCursorPosition(position);
      RaiseNeedRedraw();
    }

    #endregion

    private void StartBlinking()
    {
      // The caret is shown at once, not after the first tick.
      isCursorDrawn = true;
      RaiseNeedRedraw();
      timer.Start();
      isTimerRunning = true;
    }
    private void StopBlinking()
    {
      timer.Stop();
      isTimerRunning = false;
      isCursorDrawn = false;
      RaiseNeedRedraw();
    }
    private void Handle_TimerTick(object sender, EventArgs e)
    {
      isCursorDrawn = !isCursorDrawn;
      RaiseNeedRedraw();
    }

    #endregion

    /// <summary>
    /// Finds the caret's top and bottom points from one character's highlight box, normally its
    /// left edge. Empty text is measured on a single space at index 0. A caret after a trailing
    /// '\r' is measured on the text plus a space, so the box lies on the new line. Any other caret
    /// at the end uses the right edge of the last character: for "ab" with position 2, that is the
    /// right edge of 'b'.
    /// </summary>
    private void SetCursorPosition()
    {
      Point origin = resizeTransform != null ? resizeTransform.Transform(drawingOrigin) : drawingOrigin;

      FormattedText pText = formtext;

      int pPosition = position;
      bool isLeft = true;
      if (thetext == "")
      {
        pText = PrepareFormattedText(" ");
        pPosition = 0;
      }
      else if (thetext[thetext.Length - 1] == '\r' && position == thetext.Length)
      {
        pText = PrepareFormattedText(thetext + " ");
      }
      else if (pPosition == thetext.Length)
      {
        isLeft = false;
        pPosition--;
      }
      Geometry cursPosition = pText.BuildHighlightGeometry(origin, pPosition, 1);
      if (isLeft)
      {
        cursorTop = cursPosition.Bounds.TopLeft;
        cursorBottom = cursPosition.Bounds.BottomLeft;
      }
      else
      {
        cursorTop = cursPosition.Bounds.TopRight;
        cursorBottom = cursPosition.Bounds.BottomRight;
      }

      CorrectPoint(ref cursorTop);
      CorrectPoint(ref cursorBottom);

      outlineBottom = cursorBottom;
      outlineTop = cursorTop;

      // The outline endpoints reach 1 unit beyond the caret at each end.
      outlineBottom.Y += 1;
      outlineTop.Y -= 1;
    }

    /// <summary>
    /// Moves the caret to the previous line at about the same X. Nothing happens on the first line,
    /// where no '\r' lies before the caret. It first aims at the '\r' that ends the previous line,
    /// which is the end of that line. If that line is not empty, it walks left comparing left edges
    /// with the caret's X and stops at an earlier '\r' or once the distance starts to grow. For
    /// "abc\rde" with the caret at 5 (after 'd'), it settles on the boundary in "abc" nearest that
    /// X.
    /// </summary>
    private void MoveCursorUp()
    {
      if (position > 0)
      {
        int newEnterPos = 0;
        bool found = false;

        for (int i = position - 1; i >= 0 && !found; i--)
        {
          if (thetext[i] == '\r')
          {
            newEnterPos = i;
            found = true;
          }
        }

        if (found)
        {
          // A '\r' at index 0 means the previous line is empty, so the caret goes to 0 without any
          // X search.
          if (newEnterPos > 0)
          {
            // This uses the same transformed origin as the cursor, so the X values are comparable.
            Point origin = resizeTransform != null ? resizeTransform.Transform(drawingOrigin) : drawingOrigin;
            Geometry curScreenPos = formtext.BuildHighlightGeometry(origin, newEnterPos - 1, 1);
            double thisX = cursorBottom.X;
            double useDelta = Math.Abs((curScreenPos.Bounds.BottomRight).X - thisX);
            double delta = useDelta;
            for (int i = newEnterPos - 1; i >= 0; i--)
            {
              if (thetext[i] == '\r' || delta > useDelta)
                break;
              Geometry linePos = formtext.BuildHighlightGeometry(origin, i, 1);
              delta = Math.Abs(linePos.Bounds.BottomLeft.X - thisX);
              if (delta < useDelta)
              {
                useDelta = delta;
                newEnterPos = i;
              }
            }
          }

          RefreshCursorPosition(newEnterPos);
        }
      }
    }
    /// <summary>
    /// Moves to just after the previous '\r', or to 0: for "ab\rcd" with position 4, the '\r' at 2
    /// gives 3.
    /// </summary>
    private void MoveCursorHome()
    {
      int newPos = 0;
      if (position > 0)
        for (int i = position - 1; i >= 0; i--)
          if (thetext[i] == '\r')
          {
            newPos = i + 1;
            break;
          }
      RefreshCursorPosition(newPos);
    }
    /// <summary>
    /// Moves to the next '\r' at or after the caret, or to the end of the text: for "ab\rcd" with
    /// position 0, the result is 2.
    /// </summary>
    private void MoveCursorEnd()
    {
      int newPos = thetext.Length;        
      if (position < thetext.Length)
        for (int i = position; i >= 0 && i < thetext.Length; i++)
          if (thetext[i] == '\r')
          {
            newPos = i;
            break;
          }
      RefreshCursorPosition(newPos);
    }
    /// <summary>
    /// Moves to the next line at about the same X; nothing happens on the last line. Without an X
    /// match the caret lands at the start of the next line. It then walks right comparing right
    /// edges, and a match at index i places the caret after it, at i + 1.
    /// </summary>
    private void MoveCursorDown()
    {
      if (position < thetext.Length)
      {
        int newEnterPos = position;
        bool found = false;
        for (int i = position; i < thetext.Length && !found; i++)
        {
          if (thetext[i] == '\r')
          {
            newEnterPos = i + 1;
            found = true;
          }
        }
        if (found)
        {
          // отдельно  перемещаемся по горизонтали
          if (newEnterPos < thetext.Length)
          {
            Point origin = resizeTransform != null ? resizeTransform.Transform(drawingOrigin) : drawingOrigin;
            Geometry curScreenPos = formtext.BuildHighlightGeometry(origin, newEnterPos, 1);
            double thisX = cursorBottom.X;
            double useDelta = Math.Abs((curScreenPos.Bounds.BottomLeft).X - thisX);
            double delta = useDelta;
            for (int i = newEnterPos; i < thetext.Length; i++)
            {
              if (thetext[i] == '\r' || delta > useDelta)
                break;
              Geometry linePos = formtext.BuildHighlightGeometry(origin, i, 1);
              delta = Math.Abs(linePos.Bounds.BottomRight.X - thisX);
              if (delta < useDelta)
              {
                useDelta = delta;
                newEnterPos = i + 1;
              }
            }
          }
          RefreshCursorPosition(newEnterPos);
        }
      }
    }
    /// <summary>
    /// Every caret move restarts the blink with the caret visible, so it does not vanish right
    /// after a key press.
    /// </summary>
    protected void RefreshCursorPosition(int newPosition)
    {
      position = newPosition;
      SetCursorPosition();
      if (isTimerRunning)
      {
        timer.Stop();
        isCursorDrawn = true;
        RaiseNeedRedraw();
        timer.Start();
      }
    }
    /// <summary>
    /// Overridable hook; here it simply redraws.
    /// </summary>
    protected virtual void RaiseNeedRedraw()
    {
      Redraw();
    }
    public override void CreateMarkers(MarkersLayer layer, UIElement positionholder, EditorController controller)
    {
      base.CreateMarkers(layer, positionholder, controller);
      // Markers mean the shape is selected, so the frame is drawn on the next redraw.
      doDrawFrame = true;
      Redraw();
    }
    public override void ReleaseMarkers()
    {
      base.ReleaseMarkers();
      doDrawFrame = false;
      Redraw();
    }

    /// <summary>
    /// Reads the live keyboard state, so Shift, Caps Lock and the active layout affect the result.
    /// The WPF key is mapped to a virtual key and then to a scan code. ToUnicode writes into a
    /// two-character buffer. Results of -1 or 0 yield a space, and any positive count yields the
    /// first character only.
    /// </summary>
    public static char GetCharFromKey(Key key)
    {
      char result = ' ';

      int virtualKey = System.Windows.Input.KeyInterop.VirtualKeyFromKey(key);
      byte[] keyboardState = new byte[256];
      TextShape.GetKeyboardState(keyboardState);

      uint scanCode = TextShape.MapVirtualKey((uint)virtualKey, TextShape.MapType.MAPVK_VK_TO_VSC);
      StringBuilder stringBuilder = new StringBuilder(2);

      int result2 = TextShape.ToUnicode((uint)virtualKey, scanCode, keyboardState, stringBuilder, stringBuilder.Capacity, 0);
      switch (result2)
      {
        case -1:
          break; // dead key
        case 0:
          break; // no char
        case 1:
          result = stringBuilder[0];
          break; //single char
        default:
          result = stringBuilder[0];
          break;
      }
      return result;
    }
    protected override bool /* need separator and more attributes in subclass*/ StartWriteSelfToXML(PrivitixWriter writer, ulong zorder, ulong? siblingZorder)
    {
      writer.StartWriteShape("Text", zorder, id);
      // Stores realOrigin, which already includes the AlignWithTextSize shift, so loading must not
      // apply it again.
      writer.WritePoint("Pos", realOrigin);
      writer.WriteTextIn64("Content", Text);
      return true;
    }
    /// <summary>
    /// Plays the part of CreateTextBox for a loaded shape. It restores the origin and text (the
    /// setter rebuilds formtext with the current anchor), then creates the pens, the caret and the
    /// timer needed before editing.
    /// </summary>
    public override void ReadStateFromXML(ShapeHolder holder)
    {
      realOrigin = holder.GetPoint("Pos");
      Text = holder.GetText("Content");
      CreatePens();
      SetCursorPosition();
      PrepareCursorTimer();
    }
  }
}
