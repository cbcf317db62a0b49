/*
 * Wraps one shape or command XML node and reads values from it on demand, without caching.
 * GetParameters assembles a ShapeParameters from the Pars child. Its Color, Width, RWidth and
 * Stroke attributes are required, while Dashed and Modified are optional. The remaining getters
 * take a child element name and read a number, point, point list or base64 UTF-8 text from it,
 * parsing doubles with the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using Garsatra.Editor.Parameters;

namespace Garsatra.Files
{
    public class ShapeHolder
    {
        private XmlNode node;

        public ShapeHolder(XmlNode theNode)
        {
            node=theNode;
        }

        public String GetName()
        {
            return node.Name;
        }

        /// <summary>
        /// realWidth and modified go out separately because ShapeParameters only gets the color,
        /// width, shadow and line style.
        /// </summary>
        public ShapeParameters GetParameters(out double realWidth, out bool modified)
        {
            ShapeParameters pars = new ShapeParameters();
            XmlNode parNode = node.SelectSingleNode(PrivitixConstants.eParameters);
            
            //colors
            string strColor = parNode.Attributes.GetNamedItem(PrivitixConstants.aColor).InnerText;
            pars.ShapeColor = GetColorFromString(strColor);
            
            //width
            string strWidth=parNode.Attributes.GetNamedItem(PrivitixConstants.aWidth).InnerText;
            pars.Width = GetDoubleFromString(strWidth);

            //realwidth
            string strRealWidth = parNode.Attributes.GetNamedItem(PrivitixConstants.aRealWidth).InnerText;
            realWidth = GetDoubleFromString(strRealWidth);

            //shadow switch
            string strShadow = parNode.Attributes.GetNamedItem(PrivitixConstants.aStroke).InnerText;            
            pars.HasShadow = bool.Parse(strShadow.ToLower());

            //dashed has default value
            XmlNode dashedLine=parNode.Attributes.GetNamedItem(PrivitixConstants.aDashed);
            // Dashed is optional. When it is absent the line style is Solid, and when present
            // "true" selects Dashed.
            if (dashedLine != null)
            {
                var b = bool.Parse(dashedLine.Value);
                pars.ShapeLineStyle = b ? LineStyle.Dashed : LineStyle.Solid;
            }
            else
            {
                pars.ShapeLineStyle = LineStyle.Solid;
            }

            // A missing Modified attribute means false.
            XmlNode modifiedNode = parNode.Attributes.GetNamedItem(PrivitixConstants.aModified);
            if (modifiedNode != null)
            {
                modified = bool.Parse(modifiedNode.Value);
            }
            else
            {
                modified = false;
            }

            return pars;
        }

        public UInt32 GetID()
        {
            return UInt32.Parse(node.Attributes.GetNamedItem(PrivitixConstants.aShapeID).InnerText);;
        }

        public UInt64 GetZOrder()
        {
            return UInt64.Parse(node.Attributes.GetNamedItem(PrivitixConstants.aZorder).InnerText);
        }

        /// <summary>
        /// Reads the text as hex AARRGGBB, with or without a leading '#'. "#80FF0000" gives a=0x80,
        /// r=0xFF, g=0 and b=0. A six-digit value such as "FF0000" leaves the top byte 0, so alpha
        /// is 0.
        /// </summary>
        private System.Windows.Media.Color GetColorFromString(string s)
        {
            if (s.StartsWith("#"))
                s= s.Substring(1);
            System.UInt64 val=System.UInt64.Parse(s, NumberStyles.HexNumber);
            
            byte a = (byte)((val >> 24) & 0xFF);
            byte r = (byte)((val >> 16) & 0xFF);
            byte g = (byte)((val >> 8) & 0xFF);
            byte b = (byte)((val >> 0) & 0xFF);
            return System.Windows.Media.Color.FromArgb(a, r, g, b);
        }

        private double GetDoubleFromString(string s)
        {
            return double.Parse(s, NumberFormatInfo.InvariantInfo);
        }

        /// <summary>
        /// Element names are relative XPath expressions, and SelectSingleNode takes the first
        /// match. A missing element throws NullReferenceException.
        /// </summary>
        public ulong GetUInt64(string uniqueElementName)
        {
            return UInt64.Parse(node.SelectSingleNode(uniqueElementName).InnerText);
        }

        public Point GetPoint(string UniqueElementName)
        {
            XmlNode pointNode = node.SelectSingleNode(UniqueElementName);
            string strX = pointNode.Attributes.GetNamedItem(PrivitixConstants.aXcoordinate).InnerText;
            var x=GetDoubleFromString(strX);
            string strY = pointNode.Attributes.GetNamedItem(PrivitixConstants.aYcoordinate).InnerText;
            var y = GetDoubleFromString(strY);
            return new Point(x, y);
        }

        public List<Point> GetListOfPoints(string ElementName)
        {
            // Every matching child is read in document order, and no match gives an empty list.
            XmlNodeList list=node.SelectNodes(ElementName);
            List<Point> l=new List<Point>();
            foreach (XmlNode pointNode in list)
            {
                string strX = pointNode.Attributes.GetNamedItem(PrivitixConstants.aXcoordinate).InnerText;
                double x = GetDoubleFromString(strX);
                string strY = pointNode.Attributes.GetNamedItem(PrivitixConstants.aYcoordinate).InnerText;
                double y = GetDoubleFromString(strY);
                l.Add(new Point(x, y));
            }
            return l;
        }

        public string GetText(string ElementName)
        {
            XmlNode textNode = node.SelectSingleNode(ElementName);
            // Same base64 UTF-8 encoding as the document title.
            byte[] plain = Convert.FromBase64String(textNode.InnerText);
            return Encoding.UTF8.GetString(plain);            
        }

        public uint GetUint(string ElementName)
        {
            XmlNode UintNode = node.SelectSingleNode(ElementName);
            return UInt32.Parse(UintNode.InnerText);            
        }
        
    }
}
