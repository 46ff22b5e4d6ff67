/*
 * Extends MergedReport with a WorksheetRow number and passes its own fixed tag to the MergedReport
 * constructor.
 */
using System.Linq.Expressions;

using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

using RenveFen.Utilities;

namespace RenveFen.Data {
  public class WorksheetReport : MergedReport {

    public int WorksheetRow;

    public WorksheetReport() : base("wksRep") {
    }

  } // class WorksheetReport

} // namespace RenveFen.Data
