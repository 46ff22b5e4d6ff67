/*
 * XmlObject record with the element name "docItm", tied to its parent through DocumentID.
 */
using RenveFen.Utilities;

namespace RenveFen.Data
{
  public class DocumentItem() : XmlObject("docItm")
  {
    public long ID { get; set; }
    public long DocumentID { get; set; }
    public string FileName { get; set; }
  }
}
