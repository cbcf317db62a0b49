/*
 * Converts objects to and from XML strings with XmlSerializer, logging failures instead of
 * throwing them.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using Garsatra.Logs;

namespace Garsatra.Helpers
{
    public static class SerializationHelper
    {
        public static T XmlToObject<T>(string xml)
        {
            T result;
            StringReader sr = null;
            XmlTextReader xtr = null;
            try {
                sr = new StringReader(xml);
                XmlSerializer xs = new XmlSerializer(typeof(T));
                xtr = new System.Xml.XmlTextReader(sr);
                // A null XmlResolver stops the reader from resolving external DTDs or entities
                // while parsing.
                xtr.XmlResolver = null;
                result = (T)xs.Deserialize(xtr);
            } catch (Exception e) {
                // On any failure the result is default(T), which is null for reference types, so a
                // caller cannot tell a failure from a genuinely null result.
                result = default(T);
                Logger.Instance.WriteExceptionToLog("SerializationHelper.XmlToObject<T>", e);
            } finally {
                if(xtr != null)
                    xtr.Close();
                if(sr != null)
                    sr.Close();
            }
            return result;
        }
        public static string ObjectToXml(object o)
        {
            StringWriter sw = new StringWriter();            
            XmlTextWriter xtw = null;
            try {
                XmlSerializer xmlSerializer = new XmlSerializer(o.GetType());                
                xtw = new XmlTextWriter(sw);
                xmlSerializer.Serialize(xtw, o);
            } catch (Exception e) {
                Logger.Instance.WriteExceptionToLog("SerializationHelper.ObjectToXml",e);
            } finally {
                sw.Close();
                if(xtw != null)
                    xtw.Close();
            }
            // After a failure the exception has already been logged and whatever text was written
            // so far is returned; a null o, whose GetType call throws, also ends up here instead
            // of propagating.
            return sw.ToString();
        }
    }
}
