/*
 * Holds the element names, attribute names and fixed values of the XML layout that PrivitixReader
 * and ShapeHolder read. The root element is GarsatraImage. Its first-level children are Image,
 * Title, Viewport, Size, Shapes and Commands, and an ExtraShapes section sits inside Commands.
 * Several constants share a string, for example "Width", "ID", "MaxID" and "encoding". They stay
 * apart only because they are looked up on different nodes, so changing one string leaves the
 * others unchanged.
 */
namespace Garsatra.Files
{
    internal class PrivitixConstants
    {
        /// <summary>
        /// The reader builds each absolute first-level XPath from this root name.
        /// </summary>
        public const string eRoot = "GarsatraImage";
        public const string aRootVersion = "Version";

        public const string eImage = "Image";
        public const string aImageFormat = "format";
        public const string aImageEncoding = "encoding";
        /// <summary>
        /// The reader decodes the image only when its format and encoding attributes equal exactly
        /// these two values.
        /// </summary>
        public const string vPNGformat = "png";
        public const string vbase64Encoding = "base64";

        public const string eTitle = "Title";
        public const string aTextEncoding="encoding";

        public const string aXcoordinate = "X";
        public const string aYcoordinate = "Y";

        public const string eViewport="Viewport";
        public const string eNorthWestPoint="NW";
        public const string eSouthEastPoint="SE";
        
        public const string eSize = "Size";
        public const string aSizeWidth="Width";
        public const string aSizeHeight="Height";

        public const string eShapesSection="Shapes";
        public const string eExtraShapesSection="ExtraShapes";
        /// <summary>
        /// Z-order and ID are attributes on each shape element, and the Shapes section keeps their
        /// maximums in MaxID and MaxZ.
        /// </summary>
        public const string aZorder = "Z";
        public const string aShapeID = "ID";
        public const string aMaxShapeID = "MaxID";
        public const string aMaxZOrder = "MaxZ";

        public const string eParameters="Pars";
        public const string aColor="Color";
        public const string aWidth="Width";        
        public const string aRealWidth = "RWidth";
        public const string aDashed = "Dashed";
        /// <summary>
        /// ShapeHolder maps this attribute to HasShadow.
        /// </summary>
        public const string aStroke="Stroke";
        public const string aModified = "Modified";

        public const string eCommands="Commands";
        public const string aCommandID="ID";
        public const string eShape = "Shape";
        public const string eWidth = "Width";
        public const string eRealWidth = "RWidth";
        public const string aMaxCommandID = "MaxID";
        public const string aCommandIndex = "Index";

        public const string eLineGeometry="LineGeo";
        public const string ePointStart="Start";
        public const string ePointEnd="End";

        public const string eOvalGeometry="EllipseGeo";
        public const string eCenter="Center";
        public const string eRadiuses="Rads";

        public const string eRectGeometry="RectGeo";
        public const string eFirst="First";
        public const string eOpposite="Opposite";
    }    
}
