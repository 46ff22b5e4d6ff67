/*
 * XmlObject record with the element name "disbsSpMapInf", linking a mapping item to an income
 * category that may be null.
 */
using RenveFen.Utilities;

namespace RenveFen.Data
{
  public class DISBSSplitMappingInfo() : XmlObject("disbsSpMapInf")
  {
    public long ID { get; set; }
    public int MappingItemID { get; set; }
    public int? CompanyIncomeCategoryID { get; set; }
  }
}
