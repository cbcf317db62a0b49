using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Garsatra.Analytics;
using Garsatra.Editor.Controller;
using Garsatra.Editor.Parameters;
using Garsatra.Editor.View.Components;
using Garsatra.Editor.View.ProjectorComponents;
using Garsatra.Files;
using Garsatra.GoogleAnalytics;

namespace Garsatra.Editor.Shapes
{
  /// <summary>
  /// A figure drawn over the picture, held as one visual of the drawing stage. Its points are in
  /// image coordinates; it draws them through resizeTransform, the picture's resize, and the stage
  /// applies zoom and offset. realWidth is the stroke width in image units before the resize;
  /// realWidthFractor is the resize factor that widths follow.
  /// </summary>
  public abstract class Shape : DrawingVisual
  {
    /// <summary>
    /// Reports whether the cursor should show the doubled brush.
    /// </summary>
    public delegate void Simple(bool need);
    public event Simple NeedDoubleShape;

    /// <summary>
    /// The linked part of a two-piece figure (a bubble's arrow and its caption).
    /// </summary>
    public Shape sibling;
    public ShapeParameters parameters;

    protected uint id;
    /// <summary>
    /// Set when the figure was drawn with Shift held; each kind gives it its own meaning. The
    /// project file keeps it.
    /// </summary>
    protected internal bool modified;
    protected ScaleTransform resizeTransform;
    protected double realWidth;
    protected double realWidthFractor = 1;

    private const double GlowMargin = 6;
    private const double GlowRadius = 8;
    private const double HitMargin = 8;

    private GlowStage glowStage;
    private DrawingVisual glowVisual;
    private Vector temporaryOffset;

    protected MarkersLayer markersLayer;
    private UIElement markerHolder;
    private EditorController markerContext;
    private List<Marker> markers = new List<Marker>();
    private List<Marker.MarkerPositionSetter> markerSetters = new List<Marker.MarkerPositionSetter>();

    /// <summary>
    /// A figure drawn in the editor: the chosen width is in screen units, so it is divided by the
    /// zoom and the resize to get the width in image units.
    /// </summary>
    protected Shape(ShapeParameters pars, double scale, double scaleX, double scaleY, uint shapeid)
    {
      parameters = (ShapeParameters)pars.Clone();
      id = shapeid;
      realWidthFractor = ResizeFractor(scaleX, scaleY);
      realWidth = pars.Width / (scale * realWidthFractor);
      AddToAnalytics();
    }

    /// <summary>
    /// A figure with a known width in image units (read from a file, or drawn at full scale);
    /// without useRealWidth the chosen width is taken as it is.
    /// </summary>
    protected Shape(ShapeParameters pars, double realWidth, uint shapeid, bool useRealWidth)
    {
      parameters = (ShapeParameters)pars.Clone();
      id = shapeid;
      this.realWidth = useRealWidth ? realWidth : pars.Width;
    }

    private static double ResizeFractor(double scaleX, double scaleY)
    {
      return (scaleX + scaleY) / 2;
    }

    public uint ShapeId
    {
      get { return id; }
    }

    #region properties
    public virtual bool IsPushableToFront
    {
      get { return true; }
    }

    /// <summary>
    /// Whether a new figure may be started on top of this one instead of selecting it.
    /// </summary>
    public virtual bool CanBeOverdrawn
    {
      get { return false; }
    }

    public virtual bool NeedText
    {
      get { return false; }
    }

    public virtual bool IsOpened
    {
      get { return false; }
    }

    /// <summary>
    /// The cursor over the figure; null keeps the brush cursor.
    /// </summary>
    public virtual Cursor OverCursor
    {
      get { return CanBeOverdrawn ? null : Cursors.SizeAll; }
    }
    #endregion

    #region input
    /// <summary>
    /// Starts the figure at a point in image coordinates.
    /// </summary>
    public virtual void CreateShape(Point position, ModifierKeys mods, double scale, GlowStage glowLayer = null)
    {
    }

    public virtual void DragMove(Point position, ModifierKeys mods)
    {
    }

    public virtual void DragEnd(Point position, ModifierKeys mods)
    {
      DragMove(position, mods);
    }

    public virtual void OnceClick(Point position, ModifierKeys mods)
    {
    }

    public virtual void KeyDown(Key key, ModifierKeys mods)
    {
    }

    /// <summary>
    /// Called when a modifier key changes while the figure is being drawn.
    /// </summary>
    public virtual void ForceModificationCheck(ModifierKeys mods)
    {
    }

    public virtual void Open(Point position)
    {
    }

    public virtual void Close(bool write)
    {
    }

    public virtual bool IsCompleted()
    {
      return true;
    }

    protected void RaiseNeedDoubleShape(bool need)
    {
      if (NeedDoubleShape != null)
        NeedDoubleShape(need);
    }
    #endregion

    #region move
    /// <summary>
    /// Shows the figure shifted by an offset in image units, without changing it.
    /// </summary>
    public virtual void SetNewTemporaryPosition(double Xoffset, double Yoffset)
    {
      temporaryOffset = new Vector(Xoffset, Yoffset);
      TranslateTransform shift = new TranslateTransform(ToDrawingX(Xoffset), ToDrawingY(Yoffset));
      Transform = shift;
      if (glowVisual != null)
        glowVisual.Transform = shift;
      PlaceMarkers();
    }

    public void ReleaseTemporaryTranslation()
    {
      temporaryOffset = new Vector();
      Transform = null;
      if (glowVisual != null)
        glowVisual.Transform = null;
    }

    /// <summary>
    /// Makes the shown offset permanent and returns it.
    /// </summary>
    public virtual void FixTemporaryOffset(out double realDX, out double realDY)
    {
      realDX = temporaryOffset.X;
      realDY = temporaryOffset.Y;
      ReleaseTemporaryTranslation();
      ApplyRealOffset(realDX, realDY);
    }

    /// <summary>
    /// Moves the figure by an offset in image units.
    /// </summary>
    public virtual void ApplyRealOffset(double realXoffset, double realYoffset)
    {
    }
    #endregion

    #region geometry and parameters
    /// <summary>
    /// The geometry the handles edit; null for figures without handles.
    /// </summary>
    public virtual ShapeGeometry CreateShapeGeometry()
    {
      return null;
    }

    public virtual void ApplyGeometry(ShapeGeometry geometry)
    {
    }

    /// <summary>
    /// The current value of a parameter, named as the ShapeParameters property; null for an
    /// unknown name.
    /// </summary>
    public ParameterHolder GetParameter(string name)
    {
      switch (name)
      {
        case ParameterHolder.Width:
          return new ParameterHolder(name, parameters.Width.ToString("R", NumberFormatInfo.InvariantInfo), realWidth);
        case ParameterHolder.ShapeColor:
          return new ParameterHolder(name, parameters.ShapeColor.ToString(), null);
        case ParameterHolder.ShapeLineStyle:
          return new ParameterHolder(name, parameters.ShapeLineStyle.ToString(), null);
        case ParameterHolder.HasShadow:
          return new ParameterHolder(name, parameters.HasShadow.ToString(), null);
      }
      return null;
    }

    /// <summary>
    /// Takes one parameter from pars and returns the value now in force; an unknown name changes
    /// nothing and returns null.
    /// </summary>
    public void SetParameters(string name, ShapeParameters pars, double scale, out ParameterHolder holder)
    {
      holder = null;
      switch (name)
      {
        case ParameterHolder.Width:
          parameters.Width = pars.Width;
          realWidth = pars.Width / (scale * CurrentFractor);
          break;
        case ParameterHolder.ShapeColor:
          parameters.ShapeColor = pars.ShapeColor;
          break;
        case ParameterHolder.ShapeLineStyle:
          parameters.ShapeLineStyle = pars.ShapeLineStyle;
          break;
        case ParameterHolder.HasShadow:
          parameters.HasShadow = pars.HasShadow;
          break;
        default:
          return;
      }
      holder = GetParameter(name);
      ShapePropertiesChanged();
      Redraw();
    }

    /// <summary>
    /// Restores a saved parameter value; a width saved without its real width is converted with
    /// the given zoom.
    /// </summary>
    public void SetOneParameter(ParameterHolder holder, double scale)
    {
      if (holder == null)
        return;
      switch (holder.Name)
      {
        case ParameterHolder.Width:
          parameters.Width = holder.WidthValue;
          realWidth = holder.RealWidth ?? holder.WidthValue / (scale * CurrentFractor);
          break;
        case ParameterHolder.ShapeColor:
          parameters.ShapeColor = (Color)ColorConverter.ConvertFromString(holder.Value);
          break;
        case ParameterHolder.ShapeLineStyle:
          parameters.ShapeLineStyle = (LineStyle)Enum.Parse(typeof(LineStyle), holder.Value);
          break;
        case ParameterHolder.HasShadow:
          parameters.HasShadow = bool.Parse(holder.Value);
          break;
      }
      ShapePropertiesChanged();
      Redraw();
    }

    /// <summary>
    /// Takes the picture's resize; widths follow the mean of its two factors.
    /// </summary>
    public void SetScaleTransform(ScaleTransform transform)
    {
      resizeTransform = transform;
      if (transform != null)
        realWidthFractor = ResizeFractor(transform.ScaleX, transform.ScaleY);
      ImplementResizeScaleChanged();
      Redraw();
    }

    private double CurrentFractor
    {
      get { return resizeTransform != null ? realWidthFractor : 1; }
    }

    protected virtual void ShapePropertiesChanged()
    {
    }

    protected virtual void ImplementResizeScaleChanged()
    {
    }

    /// <summary>
    /// Stroke width in drawing units, after the resize.
    /// </summary>
    protected double DrawingWidth
    {
      get { return realWidth * CurrentFractor; }
    }

    /// <summary>
    /// Maps a point in image coordinates to drawing coordinates.
    /// </summary>
    protected Point ToDrawing(Point point)
    {
      return resizeTransform != null ? resizeTransform.Transform(point) : point;
    }

    protected double ToDrawingX(double length)
    {
      return resizeTransform != null ? length * resizeTransform.ScaleX : length;
    }

    protected double ToDrawingY(double length)
    {
      return resizeTransform != null ? length * resizeTransform.ScaleY : length;
    }
    #endregion

    #region drawing
    /// <summary>
    /// Draws the figure into another context, as when the whole picture is rendered.
    /// </summary>
    public void DrawOnContext(DrawingContext dc)
    {
      DrawMainOnContext(dc);
    }

    /// <summary>
    /// The stroked part of the figure in drawing coordinates, or null.
    /// </summary>
    protected virtual Geometry CreateOutline()
    {
      return null;
    }

    /// <summary>
    /// The filled part of the figure in drawing coordinates, or null.
    /// </summary>
    protected virtual Geometry CreateFilling()
    {
      return null;
    }

    protected virtual void DrawMainOnContext(DrawingContext dc)
    {
      Geometry outline = CreateOutline();
      if (outline != null)
      {
        // A nearly transparent wider stroke makes thin figures easy to hit.
        dc.DrawGeometry(null, new Pen(new SolidColorBrush(Color.FromArgb(1, 255, 255, 255)), DrawingWidth + HitMargin), outline);
      }
      DrawStroke(dc, outline, CreateFilling(), parameters.ShapeBrush, DrawingWidth,
                 parameters.ShapeLineStyle == LineStyle.Dashed, parameters.HasShadow);
    }

    protected virtual void DrawGlowedOnContext(DrawingContext dc)
    {
      Brush glow = new SolidColorBrush(Tools.GetGlowColor(parameters.ShapeColor));
      DrawStroke(dc, CreateOutline(), CreateFilling(), glow, DrawingWidth + GlowMargin, false, false);
    }

    /// <summary>
    /// Draws the outline and the filling with one brush, the shadow first when asked.
    /// </summary>
    protected void DrawStroke(DrawingContext dc, Geometry outline, Geometry filling, Brush brush, double width, bool dashed, bool shadow)
    {
      if (outline == null && filling == null)
        return;
      if (shadow)
      {
        double offset = 1 + width / 4;
        Brush shadowBrush = Tools.ShapeShadowBrush();
        dc.PushTransform(new TranslateTransform(offset, offset));
        DrawGeometries(dc, outline, filling, shadowBrush, CreatePen(shadowBrush, width, dashed));
        dc.Pop();
      }
      DrawGeometries(dc, outline, filling, brush, CreatePen(brush, width, dashed));
    }

    private static void DrawGeometries(DrawingContext dc, Geometry outline, Geometry filling, Brush brush, Pen pen)
    {
      if (filling != null)
        dc.DrawGeometry(brush, null, filling);
      if (outline != null)
        dc.DrawGeometry(null, pen, outline);
    }

    protected static Pen CreatePen(Brush brush, double width, bool dashed)
    {
      Pen pen = new Pen(brush, width);
      pen.StartLineCap = PenLineCap.Round;
      pen.EndLineCap = PenLineCap.Round;
      pen.LineJoin = PenLineJoin.Round;
      if (dashed)
      {
        pen.DashStyle = new DashStyle(new double[] { 2, 2 }, 0);
        pen.DashCap = PenLineCap.Flat;
      }
      return pen;
    }

    public void Redraw()
    {
      using (DrawingContext dc = RenderOpen())
      {
        DrawMainOnContext(dc);
      }
      if (glowVisual != null)
      {
        using (DrawingContext dc = glowVisual.RenderOpen())
        {
          DrawGlowedOnContext(dc);
        }
      }
    }

    /// <summary>
    /// Puts a blurred halo of the figure on the glow stage, drawn at once or at the next redraw.
    /// </summary>
    public void CreateGlow(GlowStage stage, bool drawNow)
    {
      ReleaseGlow();
      glowStage = stage;
      glowVisual = new DrawingVisual();
      glowVisual.Effect = new BlurEffect() { Radius = GlowRadius };
      glowVisual.Transform = Transform;
      stage.AddEditorDrawingVisual(glowVisual);
      if (drawNow)
      {
        using (DrawingContext dc = glowVisual.RenderOpen())
        {
          DrawGlowedOnContext(dc);
        }
      }
    }

    public void ReleaseGlow()
    {
      if (glowVisual != null)
      {
        glowStage.DeleteEditorDrawingVisual(glowVisual);
        glowVisual = null;
        glowStage = null;
      }
    }

    /// <summary>
    /// Shows the figure as selected: the handles that AddMarkers creates.
    /// </summary>
    public virtual void CreateMarkers(MarkersLayer layer, UIElement positionholder, EditorController controller)
    {
      markersLayer = layer;
      markerHolder = positionholder;
      markerContext = controller;
      AddMarkers();
      PlaceMarkers();
    }

    /// <summary>
    /// Removes the handles from the layer and from the frame's events.
    /// </summary>
    public virtual void ReleaseMarkers()
    {
      foreach (Marker marker in markers)
      {
        marker.ReleaseMarker();
        markersLayer.Children.Remove(marker);
      }
      markers.Clear();
      markerSetters.Clear();
    }

    /// <summary>
    /// Creates the handles with AddMarker; the base figure has none.
    /// </summary>
    protected virtual void AddMarkers()
    {
    }

    /// <summary>
    /// Moves the handles to the figure with SetMarker.
    /// </summary>
    protected virtual void PlaceMarkers()
    {
    }

    /// <summary>
    /// Adds a handle; the setter gets the dragged point in image coordinates.
    /// </summary>
    protected void AddMarker(Marker.ShapePositionSetter setter, Cursor cursor)
    {
      Marker.MarkerPositionSetter place;
      markers.Add(new Marker(markersLayer, this, markerHolder, markerContext, setter, out place, cursor));
      markerSetters.Add(place);
    }

    /// <summary>
    /// Puts handle number index on a point in image coordinates, shifted with the figure.
    /// </summary>
    protected void SetMarker(int index, Point point)
    {
      if (index < markerSetters.Count)
        markerSetters[index](point.X + temporaryOffset.X, point.Y + temporaryOffset.Y);
    }
    #endregion

    #region cache
    /// <summary>
    /// The figure's index on the stage changed, or what lies below it; only figures that show
    /// the picture beneath them keep a cache.
    /// </summary>
    public virtual void InvalidateCache(int selfindex)
    {
    }

    public virtual void RedrawCached()
    {
    }

    public virtual void FreezeCache()
    {
    }

    public virtual void UnfreezeCache()
    {
    }
    #endregion

    #region file
    /// <summary>
    /// Writes the figure's element with its parameters; a figure that writes no element of its
    /// own is skipped.
    /// </summary>
    public void WriteStateInXML(PrivitixWriter writer, ulong zorder, ulong? siblingZorder)
    {
      if (StartWriteSelfToXML(writer, zorder, siblingZorder))
      {
        writer.WriteShapeParameters(parameters, realWidth, modified);
        writer.EndWriteShape();
      }
    }

    /// <summary>
    /// Opens the figure's element and writes its own data; returns whether it did.
    /// </summary>
    protected virtual bool StartWriteSelfToXML(PrivitixWriter writer, ulong zorder, ulong? siblingZorder)
    {
      return false;
    }

    public virtual void ReadStateFromXML(ShapeHolder holder)
    {
    }
    #endregion

    #region analytics
    protected virtual void AddToGoogleAnalytics()
    {
      GoogleAnalyticsProvider.GoogleAnalytics.AppendToAnalytics("editor", ToString(), "draw");
    }

    protected virtual void AddToAnalytics()
    {
      AnalyticsCollector.EditorAddShape("Shape.AddToAnalytics", parameters.ShapeColor, ToString());
    }
    #endregion
  }
}
