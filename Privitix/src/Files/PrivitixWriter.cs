/*
 * Streams a drawing to disk as an XML document rooted at a GarsatraImage element with Version 1.
 * The constructor opens the file and the root; callers then write the picture, title, viewport,
 * shapes and commands, and Dispose closes the root and flushes. XmlWriter only moves forward, so
 * each Start method must be matched by its End method in nesting order, and anything meant to sit
 * inside a shape or command must be written between them. Doubles are written in invariant culture
 * with at most four decimals, and free text goes through UTF-8 and base64; CommandHolder parses
 * both forms back.
 */
using System;
using System.Xml;
using System.Text;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows;
using System.Globalization;
using System.Collections.Generic;
using Garsatra.Editor.Shapes;
using Garsatra.Editor.Parameters;

namespace Garsatra.Files
{
    public class PrivitixWriter : IDisposable
    {
        /// <summary>
        /// Open from construction until Dispose; every method appends at the writer's current
        /// nesting depth.
        /// </summary>
        XmlWriter writer;

        public PrivitixWriter(string thePath)
        {
            // Writing starts at once, so the root element and its Version attribute are in place
            // before any public method runs.
            writer = XmlWriter.Create(thePath);
            WriteStart();
        }
        
        private void WriteStart()
        {
            // The root element is left open here and is closed only in Dispose.
            writer.WriteStartDocument();
            writer.WriteStartElement("GarsatraImage");
            writer.WriteStartAttribute("Version");
            writer.WriteString("1");
            writer.WriteEndAttribute();
        }

        /// <summary>
        /// Encodes the bitmap to PNG in memory, then embeds the bytes as base64 text of an Image
        /// element, with attributes naming the encoding and the format.
        /// </summary>
        public void WritePicture(BitmapSource picture)
        {
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(picture));
            using (MemoryStream ms = new MemoryStream()) {
                encoder.Save(ms);
                string pngBase64 = Convert.ToBase64String(ms.ToArray());
                writer.WriteStartElement("Image");
                writer.WriteAttributeString("encoding", "base64");
                writer.WriteAttributeString("format", "png");
                writer.WriteString(pngBase64);
                writer.WriteEndElement();
            }
        }

        public void WriteTitle(string title)
        {
            // Base64 keeps any characters in the title, including markup and line breaks, intact;
            // GetStringFrom64 reverses it.
            WriteTextIn64("Title", title);
        }

        /// <summary>
        /// Uses the same NW/SE child layout as WriteRectangle, so GetRect can read it back.
        /// </summary>
        public void WriteViewport(Point NW, Point SE)
        {
            writer.WriteStartElement("Viewport");
            WritePoint("NW", NW);
            WritePoint("SE", SE);
            writer.WriteEndElement();
        }

        public void WriteSize(Size size)
        {
            writer.WriteStartElement("Size");
            writer.WriteStartAttribute("Width");
            InternalWriteDouble(size.Width);
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("Height");
            InternalWriteDouble(size.Height);
            writer.WriteEndAttribute();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Y is written before X; readers look attributes up by name, so this order is harmless.
        /// </summary>
        public void WritePoint(string elementName, Point point)
        {
            writer.WriteStartElement(elementName);
            writer.WriteStartAttribute("Y");
            InternalWriteDouble(point.Y);
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("X");
            InternalWriteDouble(point.X);
            writer.WriteEndAttribute();
            writer.WriteEndElement();
        }

        public void WriteTextIn64(string elementName, string text)
        {
            writer.WriteStartElement(elementName);
            // The text is UTF-8 encoded before base64, so non-ASCII characters round-trip through
            // GetStringFrom64.
            string res = Convert.ToBase64String(UTF8Encoding.UTF8.GetBytes(text));
            writer.WriteStartAttribute("encoding");
            writer.WriteString("base64");
            writer.WriteEndAttribute();
            writer.WriteString(res);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Unlike WriteSize and WritePoint, puts the number in the element text rather than in an
        /// attribute.
        /// </summary>
        public void WriteDouble(string elementName, double value)
        {
            writer.WriteStartElement(elementName);
            InternalWriteDouble(value);
            writer.WriteEndElement();
        }

        public void WritePureString(string elementName, string value)
        {
            writer.WriteStartElement(elementName);
            // XmlWriter escapes markup characters in the value; GetPureString returns the
            // unescaped text.
            writer.WriteString(value);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Opens the Shapes element, recording the given highest shape ID and Z order as
        /// attributes; the element stays open until EndShapesSection.
        /// </summary>
        public void StartShapesSection(uint MaxShapeID, ulong MaxZOrder)
        {
            writer.WriteStartElement("Shapes");
            writer.WriteStartAttribute("MaxID");
            writer.WriteString(MaxShapeID.ToString());
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("MaxZ");
            writer.WriteString(MaxZOrder.ToString());
            writer.WriteEndAttribute();
        }

        public void EndShapesSection()
        {
            writer.WriteEndElement();
        }

        public void StartExtraShapesSection()
        {
            writer.WriteStartElement("ExtraShapes");
        }

        public void EndExtraShapesSection()
        {
            writer.WriteEndElement();
        }

        /// <summary>
        /// Opens an element named after the shape, with Z and ID attributes, and leaves it open so
        /// parameters and geometry can nest inside until EndWriteShape.
        /// </summary>
        public void StartWriteShape(string shapeName, ulong zOrder, uint id)
        {
            writer.WriteStartElement(shapeName);
            writer.WriteStartAttribute("Z");
            writer.WriteString(zOrder.ToString());
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("ID");
            // XmlWriter.WriteValue has a long overload but no uint one; casting a uint to long
            // loses nothing.
            writer.WriteValue((long)id);
            writer.WriteEndAttribute();
        }

        public void EndWriteShape()
        {
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes one Pars element. Colour comes from the colour's ToString, HasShadow goes into
        /// the Stroke attribute, and the given realWidth sits beside the parameter width.
        /// </summary>
        public void WriteShapeParameters(ShapeParameters parameters, double realWidth, bool isModified)
        {
            writer.WriteStartElement("Pars");
            writer.WriteStartAttribute("Color");
            writer.WriteString(parameters.ShapeColor.ToString());
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("Width");
            InternalWriteDouble(parameters.Width);
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("RWidth");
            InternalWriteDouble(realWidth);
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("Stroke");
            writer.WriteValue(parameters.HasShadow);
            writer.WriteEndAttribute();
            // Modified and Dashed are written only when true, so a missing attribute stands for
            // false.
            if (isModified) {
                writer.WriteStartAttribute("Modified");
                writer.WriteValue(isModified);
                writer.WriteEndAttribute();
            }
            if (parameters.ShapeLineStyle == LineStyle.Dashed) {
                writer.WriteStartAttribute("Dashed");
                writer.WriteValue(true);
                writer.WriteEndAttribute();
            }
            writer.WriteEndElement();
        }

        private void InternalWriteDouble(double value)
        {
            // The format "0.####" keeps up to four decimals with no trailing zeros: 2.5 gives
            // "2.5", 1.23456 gives "1.2346" and 3.0 gives "3".
            writer.WriteString(value.ToString("0.####", NumberFormatInfo.InvariantInfo));
        }

        /// <summary>
        /// Opens the Commands element with the highest command ID and the given index as
        /// attributes; EndCommandsSection closes it.
        /// </summary>
        public void StartCommandsSection(ulong MaxCommandID, int cmdIndex)
        {
            writer.WriteStartElement("Commands");
            writer.WriteStartAttribute("MaxID");
            writer.WriteString(MaxCommandID.ToString());
            writer.WriteEndAttribute();
            writer.WriteStartAttribute("Index");
            writer.WriteString(cmdIndex.ToString());
            writer.WriteEndAttribute();
        }

        public void EndCommandsSection()
        {
            writer.WriteEndElement();
        }

        /// <summary>
        /// CommandHolder.GetCommandName and GetCommandID read back the element name and ID written
        /// here.
        /// </summary>
        public void StartCommandWrite(string commandName, ulong commandID)
        {
            writer.WriteStartElement(commandName);
            writer.WriteStartAttribute("ID");
            writer.WriteString(commandID.ToString());
            writer.WriteEndAttribute();
        }

        public void EndCommandWrite()
        {
            writer.WriteEndElement();
        }

        /// <summary>
        /// Stores Left/Top as NW and Right/Bottom as SE, which GetRect turns back into a Rect.
        /// </summary>
        public void WriteRectangle(string name, Rect rect)
        {
            writer.WriteStartElement(name);
            WritePoint("NW", new Point(rect.Left, rect.Top));
            WritePoint("SE", new Point(rect.Right, rect.Bottom));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes an empty Shape element carrying only the ID, one entry of the list that
        /// GetShapeList reads.
        /// </summary>
        public void WriteOneShapeID(uint id)
        {
            writer.WriteStartElement("Shape");
            writer.WriteStartAttribute("ID");
            writer.WriteString(id.ToString());
            writer.WriteEndAttribute();
            writer.WriteEndElement();
        }

        public void WriteShapesList(List<Shape> shapes)
        {
            foreach (Shape s in shapes)
            {
                WriteOneShapeID(s.ShapeId);
            }
        }

        /// <summary>
        /// The order goes in the element text and the ID in an attribute, following the
        /// dictionary's enumeration order.
        /// </summary>
        public void WriteShapesAndOrders(Dictionary<Shape, ulong> dic)
        {
            foreach (KeyValuePair<Shape, ulong> pair in dic)
            {
                writer.WriteStartElement("Shape");
                writer.WriteStartAttribute("ID");
                writer.WriteString(pair.Key.ShapeId.ToString());
                writer.WriteEndAttribute();
                writer.WriteString(pair.Value.ToString());
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// This plain-text form has a single child, so GetShapesAndParameters takes its non-pair
        /// branch when reading it.
        /// </summary>
        public void WriteShapeAndParameter(uint id, string text)
        {
            writer.WriteStartElement("Shape");
            writer.WriteStartAttribute("ID");
            writer.WriteString(id.ToString());
            writer.WriteEndAttribute();
            writer.WriteString(text);
            writer.WriteEndElement();
        }

        /// <summary>
        /// The Width and RWidth children give the Shape exactly two children, which selects
        /// GetShapesAndParameters' pair branch.
        /// </summary>
        public void WriteShapeAndWidth(uint id, double customWidth, double realWidth)
        {
            writer.WriteStartElement("Shape");
            writer.WriteStartAttribute("ID");
            writer.WriteString(id.ToString());
            writer.WriteEndAttribute();
            WriteDouble("Width", customWidth);
            WriteDouble("RWidth", realWidth);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the same Width/RWidth pair under a named element, the layout GetParameterHolder
        /// reads as its two-child case.
        /// </summary>
        public void WriteWidth(string ename, double customWidth, double realWidth)
        {
            writer.WriteStartElement(ename);
            WriteDouble("Width", customWidth);
            WriteDouble("RWidth", realWidth);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Each holder writes its own entry through ToXML, which is given this writer to call back
        /// into, inside one wrapping element.
        /// </summary>
        public void WriteShapesAndParameters(string elementName,
            Dictionary<Shape, ParameterHolder> dic)
        {
            writer.WriteStartElement(elementName);
            foreach (KeyValuePair<Shape, ParameterHolder> pair in dic)
            {
                pair.Value.ToXML(pair.Key.ShapeId, this);
            }
            writer.WriteEndElement();
        }

        public void WriteOneShapeParameter(string elementName, ParameterHolder holder)
        {
            holder.ToXML(elementName, this);
        }

        /// <summary>
        /// An outer element with the caller's name wraps a LineGeo element, whose name
        /// GetShapeGeometry switches on.
        /// </summary>
        public void WriteLineGeometry(string eName, Point start, Point end)
        {
            writer.WriteStartElement(eName);
            writer.WriteStartElement("LineGeo");
            WritePoint("Start", start);
            WritePoint("End", end);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// The corners are stored as First and Opposite; the reader takes the minimum and maximum
        /// of each axis, so any two opposite corners work.
        /// </summary>
        public void WriteRectangleGeometry(string eName, Point NW, Point SE)
        {
            writer.WriteStartElement(eName);
            writer.WriteStartElement("RectGeo");
            WritePoint("First", NW);
            WritePoint("Opposite", SE);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// The two radii are packed into the X and Y of a Rads point.
        /// </summary>
        public void WriteOvalGeometry(string eName, double centerX, double centerY, double radiusX, double radiusY)
        {
            writer.WriteStartElement(eName);
            writer.WriteStartElement("EllipseGeo");
            WritePoint("Center", new Point(centerX, centerY));
            WritePoint("Rads", new Point(radiusX, radiusY));
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
        
        #region IDisposable Members

        /// <summary>
        /// Closes the root opened in the constructor and finishes the document; until this runs,
        /// buffered output may not reach the file and the XML is incomplete.
        /// </summary>
        public void Dispose()
        {
            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Flush();
            writer.Close();
        }

        #endregion
    }
}
