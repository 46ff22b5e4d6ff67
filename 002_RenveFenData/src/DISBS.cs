/*
 * XmlObject record with the element name "disbs", holding an ID and a tax-period ID.
 */
using RenveFen.Utilities;

namespace RenveFen.Data
{
  public class DISBS() : XmlObject("disbs")
  {
    public int ID { get; set; }
    public int TaxPeriodID { get; set; }
  }
}
