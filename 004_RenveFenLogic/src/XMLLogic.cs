/*
 * Compares the root attributes of two XML strings and runs XSLT transforms over text readers and
 * writers. XMLDiff reports the attributes whose values differ, and returns an empty string when
 * only ignored bookkeeping attributes changed; its two-argument overload strips the element name
 * from the output. GetXMLResource returns a project resource string as a TextReader, the form
 * TransformDocument accepts. Every method traces its arguments and rethrows failures.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

#endregion

namespace RenveFen.Logic
{
    public static class XMLLogic
    {
        /// <summary>
        /// Attribute names whose changes on their own do not count as a difference in XMLDiff.
        /// </summary>
        private static readonly string[] _ignoredProperties = {"ModifiedByUserID", "DateModified"};
        private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(XMLLogic));

        /// <summary>
        /// Only root attributes present in a are compared. Each one missing from b, or holding a
        /// different value there, goes into attrANew, and its counterpart, if b has it, goes into
        /// attrBNew. Attributes found only in b, and all child elements, are not examined.
        /// </summary>
        public static string XMLDiff(string a, string b, bool excludeName)
        {
            using (_logger.TraceMethod(a, b, excludeName))
            {
                try
                {
                    var elemA = XElement.Parse(a);
                    var elemB = XElement.Parse(b);

                    var name = elemA.Name.LocalName;
                    var attrANew = new List<XAttribute>();
                    var attrBNew = new List<XAttribute>();
                    foreach (var attrA in elemA.Attributes())
                    {
                        var attrB = elemB.Attributes(attrA.Name).FirstOrDefault();
                        if (attrB == null || attrA.Value != attrB.Value)
                        {
                            attrANew.Add(attrA);
                            if (attrB != null) attrBNew.Add(attrB);
                        }
                    }

                    // attrBNew is only filled alongside attrANew, so this is the case where no
                    // attribute differs.
                    if (attrANew.Count == 0 && attrBNew.Count == 0) return string.Empty;

                    // Each entry of attrBNew shares its name with an entry in attrANew, so the
                    // result is empty exactly when every differing name is in _ignoredProperties.
                    var ignore = true;
                    for (var i = 0; i < attrANew.Count; i++)
                        if (!_ignoredProperties.Contains(attrANew[i].Name.ToString()))
                        {
                            ignore = false;
                            break;
                        }

                    if (!ignore)
                        for (var i = 0; i < attrBNew.Count; i++)
                            if (!_ignoredProperties.Contains(attrBNew[i].Name.ToString()))
                            {
                                ignore = false;
                                break;
                            }

                    if (ignore) return string.Empty;

                    // Two elements named like a's root: the first holds the a-side values of the
                    // differing attributes, the second the b-side values.
                    var attrAElem = new XElement(name, attrANew);
                    var attrBElem = new XElement(name, attrBNew);

                    var aElemStr = attrAElem.ToString(SaveOptions.DisableFormatting);
                    var bElemStr = attrBElem.ToString(SaveOptions.DisableFormatting);

                    // Removing name.Length + 1 characters at index 1 cuts out the name and the
                    // following space: for a root named Item, <Item Qty="2" /> becomes <Qty="2"
                    // />. The a side goes on the first line and the b side on the second.
                    return new StringBuilder().AppendIfElse(() => excludeName, sb2 => sb2.AppendLine(aElemStr.Remove(1, name.Length + 1)).Append(bElemStr.Remove(1, name.Length + 1)),
                        sb2 => sb2.AppendLine(aElemStr).Append(bElemStr)).ToString();
                }
                catch (Exception error)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Same diff, with the element name removed from both lines.
        /// </summary>
        public static string XMLDiff(string a, string b)
        {
            using (_logger.TraceMethod(a, b))
            {
                try
                {
                    return XMLDiff(a, b, true);
                }
                catch (Exception error)
                {
                    throw;
                }
            }
        }


        /// <summary>
        /// Looks the string up by name in the project resources and wraps it in a reader.
        /// </summary>
        public static TextReader GetXMLResource(string name)
        {
            using (_logger.TraceMethod(name))
            {
                try
                {
                    return new StringReader(Properties.Resources.ResourceManager.GetString(name));
                }
                catch (Exception error)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Compiles the stylesheet read from xsl, then transforms source into output through the
        /// overload below.
        /// </summary>
        public static void TransformDocument(TextReader source, TextReader xsl, TextWriter output)
        {
            using (_logger.TraceMethod(source, xsl, output))
            {
                try
                {
                    var xslt = new XslCompiledTransform();
                    using (var reader = XmlReader.Create(xsl))
                    {
                        xslt.Load(reader);
                    }

                    TransformDocument(xslt, source, output);
                }
                catch (Exception error)
                {
                    throw;
                }
            }
        }

        public static void TransformDocument(XslCompiledTransform xslt, TextReader source, TextWriter output)
        {
            using (_logger.TraceMethod(xslt, source, output))
            {
                try
                {
                    // The writer is created over output, and the reader over source is closed once
                    // the transform returns.
                    XmlWriter writer = XmlWriter.Create(output);
                    using (XmlReader reader = XmlReader.Create(source))
                    {
                        xslt.Transform(reader, writer);
                    }
                }
                catch (Exception error)
                {
                    throw;
                }
            }
        }
    }
}
