// Stand-in for the DevExpress library (DevExpress.Data.Mask): numeric mask settings used by editor designers.
using System;

namespace DevExpress.Data.Mask.Internal
{
    /// <summary>Mask settings of one mask kind; the nested Numeric class holds a numeric mask.</summary>
    public class MaskSettings<TMaskType>
    {
        public class Numeric
        {
            public string MaskExpression { get; set; }
            public bool HideInsignificantZeros { get; set; }
            public bool AutoHideDecimalSeparator { get; set; }
            public Type ValueType { get; set; }
        }
    }
}

namespace DevExpress.Data.Mask
{
    /// <summary>The mask manager kind for numeric masks (callers only name the type).</summary>
    public class NumericMaskManager
    {
    }
}
