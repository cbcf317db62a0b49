/*
 * Draws a freehand stroke whose pen is painted with a cached bitmap, so the stroke shows that
 * image in place of plain colour. The bitmap and its size come from the CacheUpdater delegate.
 * DrawMainOnContext fills the cache once on first draw, passing -1, and InvalidateCache refills it
 * with the shape's own index and redraws. While the cache is frozen nothing is drawn. The move
 * methods do nothing and report zero offsets, so the stroke stays where it was drawn.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Garsatra.Editor.Controller;
using Garsatra.Editor.View;
using Garsatra.Editor.Parameters;
using Garsatra.Editor.View.ProjectorComponents;
using Garsatra.Files;

namespace Garsatra.Editor.Shapes
{
  public class Blur : FreePen
  {
    /// <summary>
    /// Bitmap filled by the updater; its width and height become the brush tile size.
    /// </summary>
    private BitmapSource cache;
    private double cacheWidth;
    private double cacheHeight;
    private CacheUpdater cacheUpdater;
    /// <summary>
    /// Set only after the updater has run and never reset here, so after the first fill only
    /// InvalidateCache refreshes the bitmap.
    /// </summary>
    private bool isCacheValid = false;
    /// <summary>
    /// Remembers that a frame was set, so it is released exactly once after doDrawFrame turns off.
    /// </summary>
    private bool frameDrawn = false;
    /// <summary>
    /// While true, DrawMainOnContext returns before drawing or touching the frame.
    /// </summary>
    private bool isCacheFrozen = false;

    protected override bool RedrawWithBezier()
    {
      return false;
    }
    
    public Blur(ShapeParameters pars, double scale, double scaleX, double scaleY, CacheUpdater updater, MarkersLayer stageForFrame, uint shapeid)
      : base(pars, scale, scaleX, scaleY, stageForFrame, shapeid)
    {
      cacheUpdater = updater;
    }

    public Blur(ShapeParameters pars, double realWidth, CacheUpdater updater, uint shapeid, bool useRealWidth, MarkersLayer stageForFrame)
      : base(pars, realWidth, shapeid, useRealWidth, stageForFrame)
    {
      cacheUpdater = updater;
    }
    #region object overrides

    public override string ToString()
    {
      return "blur";
    }
    #endregion

    #region IMoveable Members

    public override bool IsPushableToFront
    {
      get { return false; }
    }
    public override bool CanBeOverdrawn
    {
      get { return true; }
    }
    public override void SetNewTemporaryPosition(double Xoffset, double Yoffset)
    {
      // nothing
    }
    public override void ApplyRealOffset(double realXoffset, double realYoffset)
    {
      // nothing!
    }
    public override void FixTemporaryOffset(out double realDX, out double realDY)
    {
      realDX = 0;
      realDY = 0;
    }
    #endregion

    public override void InvalidateCache(int selfindex)
    {
      cacheUpdater(ref cache, out cacheWidth, out cacheHeight, selfindex);
      isCacheValid = true;
      Redraw();
    }
    public override void FreezeCache()
    {
      isCacheFrozen = true;
    }
    public override void UnfreezeCache()
    {
      isCacheFrozen = false;
    }
    protected override void DrawMainOnContext(DrawingContext dc)
    {
      if (points.Count > 1)
      {
        // With a resize transform the width is scaled: realWidth 5 and realWidthFractor 2 give 10,
        // and the pen below is then 20 wide.
        double usualWidth = resizeTransform != null ? realWidth * realWidthFractor : realWidth;

        // Lazy first fill; -1 is passed because no self index is known on this path.
        if (!isCacheValid && !isCacheFrozen)
        {
          cacheUpdater(ref cache, out cacheWidth, out cacheHeight, -1);
          isCacheValid = true;
        }

        if (isCacheFrozen) 
        {
          return;
        }

        // draw with temporaryTransformation
        StreamGeometry sgeometry = CreateGeometry(true);
        // An absolute viewport at (0,0) with tiling and no stretch pins the image to drawing
        // coordinates, so each part of the stroke shows the bitmap pixels at the spot it covers.
        ImageBrush ibrush = new ImageBrush(cache);
        ibrush.Viewport = new Rect(0, 0, cacheWidth, cacheHeight);
        ibrush.ViewportUnits = BrushMappingMode.Absolute;
        ibrush.TileMode = TileMode.Tile;
        ibrush.Stretch = Stretch.None;
        Pen pn = new Pen(ibrush, usualWidth * 2);
        dc.DrawGeometry(null, pn, sgeometry);

        // set / releasr frame
        if (doDrawFrame)
        {
          frameDrawn = true;
          if (frameStaged != null)
          {
            frameStaged.SetFrame(this, frameNW, frameSE);
          }
        }
        else if (frameDrawn)
        {
          if (frameStaged != null)
          {
            frameStaged.ReleaseFrame(this);
          }
          frameDrawn = false;
        }
      }
    }
    protected override void DrawGlowedOnContext(DrawingContext dc)
    {
      // nothing
    }
    protected override bool /* need separator and more attributes in subclass*/ StartWriteSelfToXML(PrivitixWriter writer, ulong zorder, ulong? siblingZorder)
    {
      writer.StartWriteShape("Blur", zorder, id);
      foreach (Point p in points)
      {
        writer.WritePoint("P", p);
      }
      return true;
    }
    public override void ReadStateFromXML(ShapeHolder holder)
    {
      // Only the points are stored, so only they are restored.
      points = holder.GetListOfPoints("P");
    }

    /// <summary>
    /// Redraws with the existing bitmap and does not call the updater.
    /// </summary>
    public override void RedrawCached()
    {
      Redraw();
    }
  }
}
