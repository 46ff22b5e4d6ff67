/*
 * Builds IXmlObject instances from XPath navigators, with each helper creating a new T and letting
 * it fill itself through AssignFromXML. The parse variants find elements by joining an optional
 * prefix to the type's own XmlElementName, then return one item, a list, or a dictionary keyed by
 * the caller's selector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

namespace RenveFen.Utilities.Xml
{
    public static class XmlHelpers
    {
        public static T CreateFromXML<T>(this XPathNavigator node) where T : IXmlObject, new()
        {
            T item = new T();
            item.AssignFromXML(node);
            return item;
        }

        public static string GenerateNormalisedXPathSelect(string prefix, string xmlElementName)
        {
            string delimiter = "/";
            // A null prefix drops the slash, so (null, "Row") gives "Row" and ("Sheet", "Row")
            // gives "Sheet/Row".
            if (prefix == null)
                delimiter = string.Empty;
            return prefix + delimiter + xmlElementName;
        }

        public static T ParseAndCreateFromXML<T>(this XPathNavigator node, string prefix = null) where T : IXmlObject, new()
        {
            var item = new T();
            var xmlTag = GenerateNormalisedXPathSelect(prefix, item.XmlElementName);
            // If no node matches, the null result is still passed to AssignFromXML.
            var xmlSegment = node.SelectSingleNode(xmlTag);
            item.AssignFromXML(xmlSegment);
            return item;
        }

        public static List<T> ParseAndCreateListFromXML<T>(this XPathNavigator node, string prefix = null) where T : IXmlObject, new()
        {
            // This instance only supplies XmlElementName; each matched node gets its own fresh T.
            var item = new T();
            var xmlTag = GenerateNormalisedXPathSelect(prefix, item.XmlElementName);
            List<T> list = node.Select(xmlTag).Cast<XPathNavigator>().Select(xp => { T _i = new T(); _i.AssignFromXML(xp); return _i; }).ToList();
            return list;
        }

        public static Dictionary<T, U> ParseAndCreateDictionaryFromXML<T, U>(this XPathNavigator node, Func<U, T> keySelector, string prefix = null) where U : IXmlObject, new()
        {
            // ToDictionary throws if two items produce the same key.
            return ParseAndCreateListFromXML<U>(node, prefix).ToDictionary(keySelector);
        }
    }
}
