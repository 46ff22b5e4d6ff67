using System.Collections.Generic;
using RenveFen.Client.Forms.Dialogs.Calculations.Accrual.DTC;
using RenveFen.Data;

namespace RenveFen.Client.Forms.Dialogs.Calculations
{
    /// <summary>
    /// The journal editor of a current tax liability journal item: the deferred tax journal editor's grid and
    /// edits, read from and written to the general journal editor routes for the item's type and source.
    /// </summary>
    public class CTLJournalEditor : DTCJournalEditor
    {
        public JournalItemType CurrentItemType { get; set; }

        /// <summary>The calculation the journal item comes from, e.g. "CTL".</summary>
        public string CurrentItemSource { get; set; }

        protected override string EditorXmlRoute => "Journal/GetEditorXML";

        protected override Dictionary<string, object> EditorXmlParameters() => new Dictionary<string, object>
        {
            { "CalcHeaderID", CurrentCalculationID },
            { "ItemID", CurrentItemID },
            { "ItemType", CurrentItemType },
            { "ItemSource", CurrentItemSource },
            { "LockInfo", LockInfo },
            { "Roles", Program.Roles }
        };

        protected override string DescriptionUpdateRoute => "Journal/UpdateEditorDescription";

        protected override string CRJournalUpdateRoute => "Journal/UpdateEditorCRJournal";
    }
}
