/*
 * XmlObject record with the element name "ddt", holding an ID and a tax-period ID.
 */
using RenveFen.Utilities;

namespace RenveFen.Data
{
  public class DDT() : XmlObject("ddt")
  {
    public int ID { get; set; }
    public int TaxPeriodID { get; set; }
  }
}
