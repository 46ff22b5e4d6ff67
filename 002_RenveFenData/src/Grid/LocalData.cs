/*
 * An untyped XmlList given "d", which can start with any IXmlGenerator items.
 */
using RenveFen.Utilities;

namespace RenveFen.Data.Grid
{
    public class LocalData : XmlList
    {
        public LocalData() : base("d") { }

        public LocalData(params IXmlGenerator[] items) : base("d") { AddRange(items); }
    }
}
