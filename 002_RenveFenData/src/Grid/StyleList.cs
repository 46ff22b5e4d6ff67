/*
 * Keeps Style objects in an XmlList under the key "sl" and adds lookup and in-place replacement by
 * style name on top of the positional list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Versioning;
using RenveFen.Utilities;
using Exceptionless.DateTimeExtensions;
using RenveFen.Tracer.Serilog.Adapters;
using System.Diagnostics.CodeAnalysis;

namespace RenveFen.Data.Grid
{
    public class StyleList : XmlList<Style>
    {
        public StyleList()
            : base("sl")
        {

        }

        public StyleList(IList<Style> styles)
            : base("sl", styles)
        {

        }

        /// <summary>
        /// Hides the base string indexer. Get and set both match Name with ordinal string equality
        /// and act only on the first match, so later styles with a duplicate name are never
        /// reached.
        /// </summary>
        public new Style this[string index]
        {
            get
            {
                Style style = this.FirstOrDefault(i => i.Name == index);
                // A missing name throws instead of returning null, so callers can't use this
                // indexer to test whether a name exists.
                if (style == null)
                {
                    throw new ArgumentException(String.Format("Invalid style name: {0}", index));
                }
                return style;
            }
            set
            {
                bool set = false;
                for (int i = 0; i < this.Count; i++)
                {
                    if (this[i].Name == index)
                    {
                        // Replaces the style at the same position. The value is stored as given,
                        // and its Name isn't checked against index.
                        this[i] = value;
                        set = true;
                        break;
                    }
                }
                // Unknown names throw rather than append, so this setter can only replace existing
                // styles.
                if (!set)
                {
                    throw new ArgumentException(String.Format("Invalid style name: {0}", index));
                }
            }
        }
    }
}
