/*
 * Static XML helpers: two checks that load a file with XDocument and report success, two lookups
 * that return the text of the first matching element, and a mapping from a history period to its
 * element name.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace Ixtelin.DataTracking.Common.Utils
{
    public static class Parser
    {
        /// <summary>
        /// Any load failure, including a missing file or malformed XML, gives false. The parsed
        /// document is discarded.
        /// </summary>
        public static Boolean VerifyXML(String xmlFile)
        {
            try
            {
                XDocument doc = XDocument.Load(xmlFile);
            }
            catch(Exception)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Returns true only when the file parses and contains at least one LastSession element at
        /// any depth. A parse failure and a file with no such element both give false.
        /// </summary>
        public static Boolean IsValidStatsXML(String xmlFile)
        {

            try
            {
                XDocument doc = XDocument.Load(xmlFile);

                var lastsessionxml = doc.Descendants(XmlDefinitions.LASTSESSION);

                if (lastsessionxml != null && lastsessionxml.Count() > 0)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns the combined text of the first element named xmlkey anywhere in doc, or null
        /// when there is none. Unlike the three-argument form, a null doc throws here.
        /// </summary>
        public static String GetElementValue(XDocument doc, String xmlkey)
        {
            var elements = doc.Descendants(xmlkey);
            if (elements != null && elements.Count() > 0)
            {
                var element = elements.First();
                if (element != null)
                {
                    return element.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches only beneath the first xmlroot element. If that element lacks xmlkey, the
        /// method returns null even when a later xmlroot element has it.
        /// </summary>
        public static String GetElementValue(XDocument doc, String xmlroot, String xmlkey)
        {
            if (doc == null)
            {
                return null;
            }

            var elementroot = doc.Descendants(xmlroot);
            if (elementroot != null && elementroot.Count() > 0)
            {
                var rootElement = elementroot.First();
                if (rootElement != null)
                {
                    var elements = rootElement.Descendants(xmlkey);
                    if (elements != null && elements.Count() > 0)
                    {
                        var element = elements.First();
                        return element.Value;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Only four periods map to element names. Any other value gives the literal text unknown,
        /// which matches no name in XmlDefinitions.
        /// </summary>
        public static String HistoryToXmlString(HistoryTypes history)
        {
            switch (history)
            {
                case HistoryTypes.LastSession:
                return XmlDefinitions.LASTSESSION;
                case HistoryTypes.Today:
                return XmlDefinitions.TODAY;
                case HistoryTypes.ThisWeek:
                return XmlDefinitions.THISWEEK;
                case HistoryTypes.AllTime:
                return XmlDefinitions.ALLTIME;
                default:
                return "unknown";
            }
        }
    }
}
