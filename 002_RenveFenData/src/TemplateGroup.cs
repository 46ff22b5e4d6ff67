/*
 * Holds a template group's ID, code, name and LinkedItems flag as public fields, passing a fixed
 * tag to the XmlObject base constructor.
 */
using System.Linq.Expressions;

using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

using RenveFen.Utilities;

namespace RenveFen.Data {
  public class TemplateGroup : XmlObject {

    public int ID;
    public string Code;
    public string Name;
    public bool LinkedItems;

    public TemplateGroup() : base("temGrp") {
    }

  } // class TemplateGroup

} // namespace RenveFen.Data
