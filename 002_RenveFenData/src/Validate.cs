/*
 * Holds validation options, a nullable Skip and the EnforceSign and NegativeNumbers flags, passing
 * a fixed tag to the XmlObject base.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;

using Newtonsoft.Json;

using RenveFen.Utilities;
using RenveFen.Data.Enumerations;

namespace RenveFen.Data {
  public class Validate : XmlObject {

    public bool? Skip;
    public bool EnforceSign;
    public bool NegativeNumbers;

    public Validate() : base("valid") {
    }

  } // class Validate

} // namespace RenveFen.Data
