using System.Collections.Generic;
using RenveFen.Client.Forms.Base;

namespace RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC
{
    /// <summary>
    /// The server routes the journal editor reads its grid from and writes description and credit-journal edits
    /// to. The deferred tax editor uses the DTC journal routes; the other journal editors (CTL, tax return DTC)
    /// derive from it and name their own.
    /// </summary>
    public partial class DTCJournalEditor : StatusBaseForm
    {
        protected virtual string EditorXmlRoute => "Journal/GetDTCEditorXML";

        protected virtual Dictionary<string, object> EditorXmlParameters() => new Dictionary<string, object>
        {
            { "CalcHeaderID", CurrentCalculationID },
            { "DTCalculationItemID", CurrentItemID },
            { "LockInfo", LockInfo },
            { "Roles", Program.Roles }
        };

        protected virtual string DescriptionUpdateRoute => "Journal/UpdateDTCEditorDescription";

        protected virtual string CRJournalUpdateRoute => "Journal/UpdateDTCEditorCRJournal";
    }
}
