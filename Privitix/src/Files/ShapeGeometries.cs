using System.Windows;
using Garsatra.Editor.Shapes;

namespace Garsatra.Files
{
    /// <summary>
    /// The two ends of a line or an arrow (element LineGeo).
    /// </summary>
    public class LineGeometry : ShapeGeometry
    {
        public Point startPoint;
        public Point endPoint;

        public override void SaveToXML(string element, PrivitixWriter writer)
        {
            writer.WriteLineGeometry(element, startPoint, endPoint);
        }
    }

    /// <summary>
    /// Two opposite corners of a rectangle (element RectGeo).
    /// </summary>
    public class RectangleGeometry : ShapeGeometry
    {
        public Point NW;
        public Point SE;

        public override void SaveToXML(string element, PrivitixWriter writer)
        {
            writer.WriteRectangleGeometry(element, NW, SE);
        }
    }

    /// <summary>
    /// Centre and radii of an oval (element EllipseGeo).
    /// </summary>
    public class OvalGeometry : ShapeGeometry
    {
        public double Xcenter;
        public double Ycenter;
        public double Xrad;
        public double Yrad;

        public override void SaveToXML(string element, PrivitixWriter writer)
        {
            writer.WriteOvalGeometry(element, Xcenter, Ycenter, Xrad, Yrad);
        }
    }
}
