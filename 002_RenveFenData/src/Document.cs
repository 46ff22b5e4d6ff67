/*
 * XmlObject record with the element name "doc", holding an ID and a file name.
 */
using RenveFen.Utilities;

namespace RenveFen.Data
{
  public class Document() : XmlObject("doc")
  {
    public long ID { get; set; }
    public string FileName { get; set; }
  }
}
