/*
 * XmlObject record with the element name "glrInf" for one account line, holding original, current
 * and captured amounts, their FC counterparts, a sequence number and free-form additional data.
 */
using RenveFen.Utilities;

namespace RenveFen.Data
{
  public class GLRInfo() : XmlObject("glrInf")
  {
    public long ID { get; set; }
    public string AccountNumber { get; set; }
    public string Description { get; set; }
    public decimal OriginalAmount { get; set; }
    public decimal CurrentAmount { get; set; }
    public decimal CapturedAmount { get; set; }
    public decimal FCOriginalAmount { get; set; }
    public decimal FCCurrentAmount { get; set; }
    public decimal FCCapturedAmount { get; set; }
    public string AdditionalData { get; set; }
    public int Sequence { get; set; }
    public decimal RenveFenAmount { get; set; }
  }
}
