/*
 * XmlObject record with the element name "dtobInf", holding an ID with an opening balance and an
 * FC opening balance.
 */
using RenveFen.Utilities;

namespace RenveFen.Data
{
  public class DTOBInfo() : XmlObject("dtobInf")
  {
    public int ID { get; set; }
    public decimal OpeningBalance { get; set; }
    public decimal FCOpeningBalance { get; set; }
  }
}
