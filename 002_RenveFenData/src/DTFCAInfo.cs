/*
 * XmlObject record with the element name "dtcFcaInf", holding an ID, a value and a VA value.
 */
using RenveFen.Utilities;

namespace RenveFen.Data
{
  public class DTFCAInfo() : XmlObject("dtcFcaInf")
  {
    public int ID { get; set; }
    public decimal Value { get; set; }
    public decimal VAValue { get; set; }
  }
}
