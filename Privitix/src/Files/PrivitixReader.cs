/*
 * Loads a whole image document into an XmlDocument once, in the constructor, and answers each
 * later query with an absolute XPath under the root element. The getters return the embedded PNG,
 * the base64 title, the viewport, the optional size, the ID and Z-order counters, and lazy
 * sequences of ShapeHolder and CommandHolder wrappers over the shape and command nodes. Only
 * GetSize catches errors. Every other getter throws when its node or attribute is missing or
 * cannot be parsed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml;

namespace Garsatra.Files
{
    public class PrivitixReader
    {
        private XmlDocument xmlDoc;

        public PrivitixReader(string theFilePath)
        {
            xmlDoc=new XmlDocument();
            // With no resolver, external resources that the document refers to are not fetched
            // while it loads.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(theFilePath);
        }
        
        
        public BitmapSource GetBitmapSource()
        {
            XmlNode imageNode=xmlDoc.SelectSingleNode(GetFirstLevelNode(PrivitixConstants.eImage));
            
            // A missing Image node or attribute raises NullReferenceException here. Any encoding
            // or format other than base64 PNG raises NotSupportedException.
            if(imageNode.Attributes[PrivitixConstants.aImageEncoding].Value==PrivitixConstants.vbase64Encoding
                && imageNode.Attributes[PrivitixConstants.aImageFormat].Value==PrivitixConstants.vPNGformat)
            {
                byte[] pixelData=Convert.FromBase64String(imageNode.InnerText);
                BitmapSource img;
                using(var stream=new MemoryStream(pixelData))
                {
                    // OnLoad decodes the pixels at once, so the frame stays usable after the using
                    // block disposes the stream.
                    var decoder = new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat,
                        BitmapCacheOption.OnLoad);
                    img=decoder.Frames[0];
                }
                return img;
            }
            else
                throw new NotSupportedException();
        }

        public string GetTitle()
        {
            XmlNode titleNode=xmlDoc.SelectSingleNode(GetFirstLevelNode(PrivitixConstants.eTitle));
            // The title is stored as base64 of UTF-8 text, and invalid base64 throws
            // FormatException.
            return ReadBase64String(titleNode.InnerText);
        }

        public Rect GetViewport()
        {
            XmlNode viewportNode=xmlDoc.SelectSingleNode(GetFirstLevelNode(PrivitixConstants.eViewport));
            
            XmlNode nwNode = viewportNode.SelectSingleNode(PrivitixConstants.eNorthWestPoint);
            Point nw = new Point(ParseDoubleFromAttribute(nwNode, PrivitixConstants.aXcoordinate), 
                ParseDoubleFromAttribute(nwNode, PrivitixConstants.aYcoordinate));

            XmlNode seNode=viewportNode.SelectSingleNode(PrivitixConstants.eSouthEastPoint);
            Point se = new Point(ParseDoubleFromAttribute(seNode, PrivitixConstants.aXcoordinate),
                ParseDoubleFromAttribute(seNode, PrivitixConstants.aYcoordinate));

            // Rect built from two points spans them in either order. NW (10,20) and SE (110,70)
            // give X=10, Y=20, Width=100, Height=50.
            return new Rect(nw, se);
        }

        /// <summary>
        /// Size is optional, so a missing node or a parse failure returns false with both outputs
        /// left at 0. The outputs are set only after both values parse.
        /// </summary>
        public bool GetSize(out double width, out double height)
        {
            bool result = false;
            width = height = 0;
            try
            {
                XmlNode sizeNode = xmlDoc.SelectSingleNode(GetFirstLevelNode(PrivitixConstants.eSize));
                if (sizeNode != null)
                {
                    var w = ParseDoubleFromAttribute(sizeNode, PrivitixConstants.aSizeWidth);
                    var h = ParseDoubleFromAttribute(sizeNode, PrivitixConstants.aSizeHeight);
                    width = w;
                    height = h;
                    result = true;
                }
            }
            catch
            {
                result=false;
            }
            return result;
        }


        private double ParseDoubleFromAttribute(XmlNode node, string attributeName)
        {
            // Invariant culture makes "1.5" parse the same under any UI locale. A missing
            // attribute throws NullReferenceException.
            return double.Parse(node.Attributes.GetNamedItem(attributeName).Value, NumberFormatInfo.InvariantInfo);
        }

        public void GetMaxShapeIDAndZOrder(out UInt32 maxShapeID, out UInt64 maxZOrder)
        {
            XmlNode shapesSectionNode=xmlDoc.SelectSingleNode(GetFirstLevelNode(PrivitixConstants.eShapesSection));
            maxShapeID = UInt32.Parse(shapesSectionNode.Attributes.GetNamedItem(PrivitixConstants.aMaxShapeID).InnerText);
            maxZOrder = UInt64.Parse(shapesSectionNode.Attributes.GetNamedItem(PrivitixConstants.aMaxZOrder).InnerText);            
        }

        /// <summary>
        /// Runs lazily: the XPath query happens on the first MoveNext, and each child of Shapes
        /// becomes one ShapeHolder in document order.
        /// </summary>
        public IEnumerable<ShapeHolder> EnumerateShapes()
        {
            XmlNode shapesSectionNode = xmlDoc.SelectSingleNode(GetFirstLevelNode(PrivitixConstants.eShapesSection));
            foreach(XmlNode node in shapesSectionNode.ChildNodes)
                yield return new ShapeHolder(node);
        }

        /// <summary>
        /// ExtraShapes lives inside Commands and may be absent, which yields nothing. A missing
        /// Commands section throws on the first MoveNext, which is why HasCommandsSection exists.
        /// </summary>
        public IEnumerable<ShapeHolder> EnumerateExtraShapes()
        {
            XmlNode commandsSectionNode = xmlDoc.SelectSingleNode(GetFirstLevelNode(PrivitixConstants.eCommands));
            XmlNode extraShapesNode = commandsSectionNode.SelectSingleNode(PrivitixConstants.eExtraShapesSection);
            if (extraShapesNode != null)
            {
                foreach (XmlNode node in extraShapesNode.ChildNodes)
                    yield return new ShapeHolder(node);
            }
        }

        public bool HasCommandsSection()
        {
            return xmlDoc.SelectSingleNode(GetFirstLevelNode(PrivitixConstants.eCommands))!=null;
        }

        public UInt64 GetMaxCommandID()
        {
            XmlNode commandsSectionNode = xmlDoc.SelectSingleNode(GetFirstLevelNode(PrivitixConstants.eCommands));
            return UInt64.Parse(commandsSectionNode.Attributes.GetNamedItem(PrivitixConstants.aMaxCommandID).InnerText);
        }

        public int GetCommandIndex()
        {
            XmlNode commandsSectionNode=xmlDoc.SelectSingleNode(GetFirstLevelNode(PrivitixConstants.eCommands));
            return Int32.Parse(commandsSectionNode.Attributes.GetNamedItem(PrivitixConstants.aCommandIndex).InnerText);
        }

        public IEnumerable<CommandHolder> EnumerateCommands()
        {
            XmlNode commandsSectionNode = xmlDoc.SelectSingleNode(GetFirstLevelNode(PrivitixConstants.eCommands));
            // Every command is read before the first is yielded, and they come out in ascending ID
            // order. IDs 5, 2, 9 in the file come out as 2, 5, 9. A duplicate ID throws
            // ArgumentException from Add.
            var dict = new SortedList<UInt64, CommandHolder>();
            foreach (XmlNode node in commandsSectionNode.ChildNodes)
            {
                // ExtraShapes shares the Commands parent but is not a command, so it is skipped
                // here.
                if (node.Name != PrivitixConstants.eExtraShapesSection)
                {
                    var holder = new CommandHolder(node);
                    dict.Add(holder.GetCommandID(), holder);
                }
            }
            foreach (var item in dict)
                yield return item.Value;
        }

        private string GetFirstLevelNode(string name)
        {
            // Builds an absolute XPath under the root, e.g. "/GarsatraImage/Title".
            return string.Format("/{0}/{1}", PrivitixConstants.eRoot, name);
        }
        
        private string ReadBase64String(string encodedString)
        {
            byte[] plain=Convert.FromBase64String(encodedString);
            return Encoding.UTF8.GetString(plain);
        }
    }
}
