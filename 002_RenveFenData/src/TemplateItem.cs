/*
 * Holds a template item's ID, GroupID, name and a nullable LinkedItemID, passing a fixed tag to
 * the XmlObject base constructor.
 */
using System.Linq.Expressions;

using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

using RenveFen.Utilities;

namespace RenveFen.Data {
  public class TemplateItem : XmlObject {

    public int ID;
    public int GroupID;
    public string Name;
    public int? LinkedItemID;

    public TemplateItem() : base("temItm") {
    }

  } // class TemplateItem

} // namespace RenveFen.Data
