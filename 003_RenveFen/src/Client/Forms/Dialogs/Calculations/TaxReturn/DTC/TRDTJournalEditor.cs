using System.Collections.Generic;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC;

namespace RenveFen.Client.Forms.Dialogs.Calculations.TaxReturn.DTC
{
    /// <summary>
    /// The journal editor of a tax return deferred tax item: the deferred tax journal editor, where
    /// CurrentCalculationID is the tax return year, read from and written to the tax return journal routes.
    /// </summary>
    public class TRDTJournalEditor : DTCJournalEditor
    {
        protected override string EditorXmlRoute => "TRJournal/GetDTCEditorXML";

        protected override Dictionary<string, object> EditorXmlParameters() => new Dictionary<string, object>
        {
            { "TRYearID", CurrentCalculationID },
            { "DTCalculationItemID", CurrentItemID },
            { "LockInfo", LockInfo },
            { "Roles", Program.Roles }
        };

        protected override string DescriptionUpdateRoute => "TRJournal/UpdateDTCEditorDescription";

        protected override string CRJournalUpdateRoute => "TRJournal/UpdateDTCEditorCRJournal";
    }
}
