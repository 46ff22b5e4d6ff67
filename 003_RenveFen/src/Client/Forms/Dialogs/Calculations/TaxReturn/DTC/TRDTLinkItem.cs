using System.Collections.Generic;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC;

namespace RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn.DTC
{
    /// <summary>
    /// The link-item picker of the tax return deferred tax calculation, where CurrentCalculationID is the tax
    /// return year; the linkable items come from TRDTC/GetLinkXML.
    /// </summary>
    public class TRDTLinkItem : DTCLinkItem
    {
        protected override string LinkXmlRoute => "TRDTC/GetLinkXML";

        protected override Dictionary<string, object> LinkXmlParameters() => new Dictionary<string, object>
        {
            { "TRYearID", CurrentCalculationID },
            { "CalculationGroupID", CalculationGroupID }
        };
    }
}
