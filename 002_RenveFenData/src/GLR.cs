/*
 * XmlObject record with the element name "glr", holding an ID, a tax-period ID and a
 * split-mappings flag.
 */
using RenveFen.Utilities;

namespace RenveFen.Data
{
  public class GLR() : XmlObject("glr")
  {
    public int ID { get; set; }
    public int TaxPeriodID { get; set; }
    public bool SplitDeferredTaxMappings { get; set; }
  }
}
