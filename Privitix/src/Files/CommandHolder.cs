/*
 * Reads typed values back out of one command element of a saved drawing, the element
 * PrivitixWriter opens with StartCommandWrite. Each getter finds a named child or attribute under
 * the wrapped node and parses its text, so each reader matches one writer layout. Fractional
 * numbers are parsed with the invariant culture, the way InternalWriteDouble writes them. Nothing
 * is caught: a missing element or attribute surfaces as a NullReferenceException, and malformed
 * text surfaces as a FormatException.
 */
using System;
using System.Xml;
using System.Windows;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Garsatra.Editor.Shapes;

namespace Garsatra.Files
{
    public class CommandHolder
    {
        /// <summary>
        /// The command element every getter reads from; it is set once, in the constructor.
        /// </summary>
        XmlNode node;

        public CommandHolder(XmlNode theNode)
        {
            node = theNode;
        }

        public string GetCommandName()
        {
            return node.Name;
        }

        public ulong GetCommandID()
        {
            // Reads the ID attribute that StartCommandWrite writes, as an unsigned 64-bit number.
            return ulong.Parse(node.Attributes.GetNamedItem("ID").InnerText);
        }

        /// <summary>
        /// Rebuilds a Rect from the NW and SE children that WriteRectangle writes, using SE minus
        /// NW as the size; for example, NW (10,20) and SE (40,25) give a 30 by 5 rectangle at
        /// (10,20).
        /// </summary>
        public Rect GetRect(string name)
        {
            XmlNode internalnode = node.SelectSingleNode(name);
            XmlNode NWNode = internalnode.SelectSingleNode("NW");
            Point NW = new Point(GetDoubleFromString(NWNode.Attributes.GetNamedItem("X").InnerText), GetDoubleFromString(NWNode.Attributes.GetNamedItem("Y").InnerText));
            XmlNode SENode = internalnode.SelectSingleNode("SE");
            Point SE = new Point(GetDoubleFromString(SENode.Attributes.GetNamedItem("X").InnerText), GetDoubleFromString(SENode.Attributes.GetNamedItem("Y").InnerText));
            return new Rect(NW, new Vector(SE.X - NW.X, SE.Y - NW.Y));
        }

        /// <summary>
        /// Reads the X and Y attributes of the first child with this name; lookup is by attribute
        /// name, so the Y-before-X order that WritePoint uses does not matter.
        /// </summary>
        public Point GetPoint(XmlNode elnode, string UniqueElementName)
        {
            XmlNode internalnode = elnode.SelectSingleNode(UniqueElementName);
            string sx = internalnode.Attributes.GetNamedItem("X").InnerText;
            double x = GetDoubleFromString(sx);
            string sy = internalnode.Attributes.GetNamedItem("Y").InnerText;
            double y = GetDoubleFromString(sy);
            return new Point(x, y);
        }

        public Point GetPointFromFirstLevel(string UniqueElementName)
        {
            return GetPoint(node, UniqueElementName);
        }

        public uint GetShapeID()
        {
            // Reads only the first Shape child; any further Shape children are ignored here.
            return uint.Parse(node.SelectSingleNode("Shape").Attributes.GetNamedItem("ID").InnerText);
        }

        /// <summary>
        /// Collects the ID of every Shape child in document order, matching WriteShapesList; with
        /// no Shape children the list is empty.
        /// </summary>
        public List<uint> GetShapeList()
        {
            List<uint> res = new List<uint>();
            foreach (XmlNode n in node.SelectNodes("Shape"))
            {
                res.Add(uint.Parse(n.Attributes.GetNamedItem("ID").InnerText));
            }
            return res;
        }

        public ulong GetUint64(string name)
        {
            return ulong.Parse(node.SelectSingleNode(name).InnerText);
        }

        public string GetPureString(string elementName)
        {
            return node.SelectSingleNode(elementName).InnerText;
        }

        /// <summary>
        /// Reverses WriteTextIn64 by decoding base64 and then UTF-8; text that is not valid base64
        /// makes Convert throw a FormatException.
        /// </summary>
        public string GetStringFrom64(string uniqueElement)
        {
            string inner64 = node.SelectSingleNode(uniqueElement).InnerText;
            byte[] result = Convert.FromBase64String(inner64);
            return UTF8Encoding.UTF8.GetString(result);
        }

        /// <summary>
        /// Each Shape child carries its ID as an attribute and its order as inner text, as
        /// WriteShapesAndOrders writes them; a repeated ID makes Dictionary.Add throw.
        /// </summary>
        public Dictionary<uint, ulong> GetShapesAndOrders()
        {
            XmlNodeList internalNodes = node.SelectNodes("Shape");
            Dictionary<uint, ulong> res = new Dictionary<uint, ulong>();
            foreach (XmlNode n in internalNodes)
            {
                uint shapeID = uint.Parse(n.Attributes.GetNamedItem("ID").InnerText);
                ulong order = ulong.Parse(n.InnerText);
                res.Add(shapeID, order);
            }
            return res;
        }

        /// <summary>
        /// Each Shape under the named element has one of two layouts: Width and RWidth children
        /// (WriteShapeAndWidth) or plain text (WriteShapeAndParameter). For plain text, RealWidth
        /// stays null.
        /// </summary>
        public Dictionary<uint, ParameterHolder> GetShapesAndParameters(string elementName)
        {
            Dictionary<uint, ParameterHolder> res = new Dictionary<uint,ParameterHolder>();
            XmlNode internalnode = node.SelectSingleNode(elementName);
            XmlNodeList shapenodes = internalnode.SelectNodes("Shape");
            foreach (XmlNode n in shapenodes)
            {
                uint shapeID = uint.Parse(n.Attributes.GetNamedItem("ID").InnerText);
                string w = null;
                string RealWidth = null;
                // A plain-text Shape has one text child, so exactly two children is taken to mean
                // the Width and RWidth pair.
                if (n.ChildNodes.Count == 2)
                {
                    w = n.SelectSingleNode("Width").InnerText;
                    RealWidth = n.SelectSingleNode("RWidth").InnerText;
                }
                else
                {
                    w = n.InnerText;
                }
                res.Add(shapeID, ParameterHolder.Create(w, RealWidth));
            }
            return res;
        }

        /// <summary>
        /// The first child of the named element decides the geometry kind; any name other than the
        /// three handled leaves the result null.
        /// </summary>
        public ShapeGeometry GetShapeGeometry(string elementName)
        {
            XmlNode internalNode = node.SelectSingleNode(elementName);
            ShapeGeometry res = null;

            XmlNode geoNode = internalNode.FirstChild;
            switch (geoNode.Name)
            {
                case "LineGeo":
                    res = new LineGeometry()
                    {
                        startPoint = GetPoint(geoNode, "Start"),
                        endPoint = GetPoint(geoNode, "End")
                    };
                    break;
                case "RectGeo":
                    RectangleGeometry rg = new RectangleGeometry();
                    Point p1 = GetPoint(geoNode, "First");
                    Point p2 = GetPoint(geoNode, "Opposite");
                    // Normalises the two stored corners; for example, First (50,10) and Opposite
                    // (20,30) give NW (20,10) and SE (50,30).
                    rg.NW = new Point(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y));
                    rg.SE = new Point(Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y));
                    res = rg;
                    break;
                case "EllipseGeo":
                    OvalGeometry eg = new OvalGeometry();
                    Point center = GetPoint(geoNode, "Center");
                    Point rads = GetPoint(geoNode, "Rads");
                    // The radii arrive as the X and Y of a Rads point, because WriteOvalGeometry
                    // stores them that way.
                    eg.Xcenter = center.X;
                    eg.Ycenter = center.Y;
                    eg.Xrad = rads.X;
                    eg.Yrad = rads.Y;
                    res = eg;
                    break;
            }
            return res;
        }
                
        /// <summary>
        /// Unlike the public overload, reads X and Y from the given node itself rather than from a
        /// named child.
        /// </summary>
        private Point GetPoint(XmlNode pointnode)
        {
            string sx = pointnode.Attributes.GetNamedItem("X").InnerText;
            double x = GetDoubleFromString(sx);
            string sy = pointnode.Attributes.GetNamedItem("Y").InnerText;
            double y = GetDoubleFromString(sy);
            return new Point(x, y);
        }

        public ParameterHolder GetParameterHolder(string eName)
        {
            string w = null;
            string RealWidth = null;
            XmlNode internalnode = node.SelectSingleNode(eName);
            // Uses the same two layouts as each Shape in GetShapesAndParameters; this version
            // covers a single element such as the one WriteWidth produces.
            if (internalnode.ChildNodes.Count == 2)
            {
                w = internalnode.SelectSingleNode("Width").InnerText;
                RealWidth = internalnode.SelectSingleNode("RWidth").InnerText;
            }
            else
            {
                w = internalnode.InnerText;
            }
            return ParameterHolder.Create(w, RealWidth);
        }

        private double GetDoubleFromString(string s)
        {
            // Invariant culture keeps "1.5" parsing the same whatever the user's locale.
            return double.Parse(s, NumberFormatInfo.InvariantInfo);
        }
    }
}
