/*
 * Wraps a DateTime as an XmlObject; the subclasses reuse it under the "strtDate" and "endDate"
 * element names.
 */
using System;
using RenveFen.Utilities;

namespace RenveFen.Data
{
  public class Date : XmlObject
  {
    public DateTime Value { get; set; }

    public Date() : this("date")
    {
    }

    /// <summary>
    /// Protected so that only subclasses can pick a different element name.
    /// </summary>
    protected Date(string xmlElementName) : base(xmlElementName)
    {
    }

    /// <summary>
    /// The "O" round-trip format keeps fractional seconds and the DateTime kind.
    /// </summary>
    public override string ToString()
    {
      return Value.ToString("O");
    }
  }

  public class StartDate() : Date("strtDate")
  {
  }

  public class EndDate() : Date("endDate")
  {
  }
}
