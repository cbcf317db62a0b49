/*
 * Text caption used with an ArrowForBubble sibling. The anchor comes from the constructor, the
 * origin is used without the text-size shift, and analytics reporting is turned off. Moves are
 * passed on to the arrow, while the caret, frame and layout logic stay those of TextShape. It
 * writes nothing itself when saved, and on load it reads its text and id from the holder.
 */
using System.Windows;
using System.Windows.Controls;
using Garsatra.Editor.Controller;
using Garsatra.Editor.Controller.Commands;
using Garsatra.Editor.Parameters;
using Garsatra.Editor.View;
using Garsatra.Files;
using Garsatra.Editor.View.ProjectorComponents;
using Garsatra.Logs;
using System.Windows.Threading;

namespace Garsatra.Editor.Shapes
{
  public class TextShapeForBubble : TextShape
  {
    public TextShapeForBubble(ShapeParameters pars, double scale, double scaleX, double scaleY, EditorController controller, TextAnchor anchor, uint shapeid, MarkersLayer frameLayer)
      : base(pars, scale, scaleX, scaleY, controller, shapeid, frameLayer)
    {
      this.anchor = anchor;
      // Keeps CreateTextBox from lifting the origin, so the point given by the caller is used as
      // is.
      AlignWithTextSize = false;
    }

    public TextShapeForBubble(ShapeParameters pars, double realWidth, EditorController controller, TextAnchor anchor, uint shapeid, bool useRealWidth, MarkersLayer frameLayer)
      : base(pars, realWidth, controller, shapeid, useRealWidth, frameLayer)
    {
      this.anchor = anchor;
      AlignWithTextSize = false;
    }

    protected override void AddToAnalytics()
    {
      // nothing
    }
    protected override void AddToGoogleAnalytics()
    {
     // nothing
    }
    #region temporary move
    public override void SetNewTemporaryPosition(double Xoffset, double Yoffset)
    {
      // Dragging the caption drags the arrow too.
      base.SetNewTemporaryPosition(Xoffset, Yoffset);
      if (sibling != null)
      {
        ArrowForBubble arw = (sibling as ArrowForBubble);
        arw.SetNewTemporaryPositionFromSibling(Xoffset, Yoffset);
      }
    }

    /// <summary>
    /// Moves only this caption and does not pass the offset on, so a call that comes from the arrow
    /// does not bounce back to it.
    /// </summary>
    public void SetNewTemporaryPositionFromSibling(double Xoffset, double Yoffset)
    {
      base.SetNewTemporaryPosition(Xoffset, Yoffset);
    }

    /// <summary>
    /// The caption follows its arrow, so the arrow is moved instead.
    /// </summary>
    public override void ApplyRealOffset(double realXoffset, double realYoffset)
    {
      if (sibling != null)
        sibling.ApplyRealOffset(realXoffset, realYoffset);
    }
    /// <summary>
    /// The real offset is taken from the arrow, or is zero without one. The caption then drops its
    /// own temporary translation and frame offset.
    /// </summary>
    public override void FixTemporaryOffset(out double realDX, out double realDY)
    {
      if (sibling != null)
      {
        (sibling as ArrowForBubble).FixTemporaryOffsetFromSibling(out realDX, out realDY);
      }
      else
      {
        realDX = 0;
        realDY = 0;
      }

      ReleaseTemporaryTranslation();
      frameStage.ReleaseOffset(this);
    }

    /// <summary>
    /// Height of the laid-out text, or 0 before any text is formatted.
    /// </summary>
    public double TextHeight
    {
      get
      {
        if (formtext != null)
        {
          return formtext.Height;
        }

        return 0;
      }
    }
    #endregion

    public void RefreshOriginAndAnchor(Point newRealOrigin, TextAnchor newAnchor)
    {
      // Both are set before TextChanged, because PrepareFormattedText reads them to compute
      // drawingOrigin.
      anchor = newAnchor;
      realOrigin = newRealOrigin;
      TextChanged();
      RefreshCursorPosition(position);
      Redraw();
    }
    protected override bool /* need separator and more attributes in subclass*/ StartWriteSelfToXML(PrivitixWriter writer, ulong zorder, ulong? siblingZorder)
    {
      // Returning false writes no element of its own for this caption.
      return false;
    }
    public override void ReadStateFromXML(ShapeHolder holder)
    {
      // Reads the "Text" and "TextID" keys, not the "Content" and "Pos" keys used by TextShape; no
      // origin is restored here.
      Text = holder.GetText("Text");
      id = holder.GetUint("TextID");
      CreatePens();
      PrepareCursorTimer();
    }

    protected override double TextSize
    {
      get
      {
        return (resizeTransform != null ? realWidth * realWidthFractor : realWidth) * 3.5;
      }
    }
  }
}
