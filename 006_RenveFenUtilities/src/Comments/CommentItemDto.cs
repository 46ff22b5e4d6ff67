/*
 * Holds one comment attached to a calculation cell, together with an optional validation
 * checklist. The checklist is stored as JSON text in WorkflowLog. GetChecklist deserializes it
 * lazily into checkListItems, and the CheckListValidated, ModifiedByUser and DateModified
 * properties read through that cache. SetCheckListStatus writes changes back to WorkflowLog so the
 * text and the cache stay in step. IsAddressEqual and GetNameAddressStamp relate the comment to a
 * CellAddressBox, while GetToolTipText, CondensedInfo and GetFieldStringByName render it as text
 * for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Utilities.Extensions;
using System.ComponentModel;
using Newtonsoft.Json;

using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Utilities.Comments
{
    public class CommentItemDto
    {
        static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(CommentItemDto));
        public int ID { get; set; }
        public int TaxPeriodID;
        public string CalculationType { get; set; }
        public string GroupName { get; set; }
        public int Sequence { get; set; }
        public string ItemName { get; set; }
        public string ColumnName { get; set; }
        public string ColumnGroupName { get; set; }
        public int? CalculationGroupID;
        public int? CalculationItemID;
        public int? ItemID;
        public int? ColumnID;
        /// <summary>
        /// ColumnKey and ColumnGroupKey are the keys IsAddressEqual compares; ColumnGroupKey has to
        /// match in both of its branches.
        /// </summary>
        public string ColumnKey;
        public string ColumnGroupKey;

        /// <summary>
        /// Builds the address this comment points at, in the shape IsAddressEqual compares against.
        /// </summary>
        public CellAddressingUtils.CellAddressBox GetNameAddressStamp
        {
            get
            {
                
                // Workbook comments are located by item name only, so every other address part is
                // left unset.
                if (this.SourceType == "Workbook")
                {
                    return new CellAddressingUtils.CellAddressBox()
                    {
                        ItemName = ItemName
                    };
                }
                // Other sources get the full address; GroupID is the text of CalculationGroupID,
                // or null when it has no value.
                return new CellAddressingUtils.CellAddressBox()
                {
                    GroupID = CalculationGroupID?.ToString() ?? null,
                    GroupName = GroupName,
                    ItemName = ItemName,
                    ColumnName = ColumnName,
                    ColumnGroup = ColumnGroupName,
                    ColumnKey = ColumnKey,
                    ColumnGroupKey = ColumnGroupKey
                };
            }

        }

        public string Comment { get; set; }
        public string CommentType { get; set; }
        public string CalculationTypeName;
        public int CreatedByUserID { get; set; }
        public string CreatedByUser { get; set; }

        public DateTime DateCreated { get; set; }
        public string CalculationState { get; set; }
        public decimal ValueWhenSet;


        [BrowsableAttribute(false)]
        public string SourceType { get; set; }
        [BrowsableAttribute(false)]
        public string MetaAddress { get; set; } = "";

        /// <summary>
        /// JSON array of CheckListItemDef. It is empty by default, which GetChecklist treats as
        /// having no checklist.
        /// </summary>
        [BrowsableAttribute(false)]
        public string WorkflowLog { get; set; } = "";
        private string section;
        public string Section { get { return section; } set { section = value; } }

        //Toggle for Roll Forwards
        private bool  rollForward; 
        public bool RollForward { get { return rollForward; } set { rollForward = value; } }

        public int Order;
        public bool IsWorkbookCommentModified;
        public int current_row_index;
        public int current_col_index;

        public int ModifiedByUser
        {
            get { return GetModifiedByUser(); } 
        }
        public string DateModified
        {
            get { return GetModifiedDate(); }
        }
        /// <summary>
        /// Reading loads the checklist if needed, and an empty checklist counts as validated
        /// because All is true over no items. Setting marks every item and re-serializes
        /// WorkflowLog.
        /// </summary>
        public bool CheckListValidated
        {
            get { return isCheckListDone(); }
            set { SetCheckListStatus(value); }
        }
        public string CondensedInfo
        {
            get { return CondensedInfoString(); }
        }

        /// <summary>
        /// Cache filled by GetChecklist; null means not yet loaded, which is not the same as empty.
        /// </summary>
        public List<CheckListItemDef> checkListItems;


        private string CondensedInfoString()
        {
            string info = "";

            // Comments of type "System" get fixed text instead of the state, creation and type
            // details.
            if (this.CommentType != "System")
                info = "Calc state: " + this.CalculationState + "\n" +
                             "Created: " + this.DateCreated.ToShortDateString() + " by " + this.CreatedByUser + "\n" +
                             "Type: " + this.CommentType;
            else
                info = "System Info";


                return info;
        }

        private int GetModifiedByUser()
        {
            // Only the first checklist item's ModifiedBy is reported. With an empty checklist
            // CheckListValidated is true but the loop body never runs, so -1 is returned.
            if (CheckListValidated)
                foreach(var item in GetChecklist())
                {
                    return item.ModifiedBy;
                }
            return -1;
        }

        private string GetModifiedDate()
        {
            // Same rule as GetModifiedByUser: the first item's date in current-culture format, or
            // an empty string when unvalidated or empty.
            if (CheckListValidated)
                foreach (var item in GetChecklist())
                {
                    return item.DateModified.ToString();
                }
            return "";
        }


        public string GetToolTipText()
        {
            
            string txt = "";
            txt += "Created By: " + this.CreatedByUser + Environment.NewLine;
            // MMM gives the culture's month abbreviation and '/' is replaced by the culture's date
            // separator.
            txt += "Created On: " + this.DateCreated.ToString("dd/MMM/yyyy") + Environment.NewLine;
            // Tests the cached field directly, so the status line appears only when the checklist
            // has already been loaded and has items.
            if (this.checkListItems != null && this.checkListItems.Count > 0)
            {
                if (this.CheckListValidated)
                {
                    txt += "Status: Validated" + Environment.NewLine;
                }
                if (!this.CheckListValidated)
                {
                    txt += "Status: Requires Validation" + Environment.NewLine;
                }
            }
            txt += "Details:" + Environment.NewLine;
            txt += this.Comment.StripRichTextFormat();
            
            return txt;
        }

        public bool HasValidationChecklist()
        {
            // Does not call GetChecklist, so it reports false until the cache is loaded, even if
            // WorkflowLog holds items.
            if (this.checkListItems != null)
                return this.checkListItems.Count > 0;
            else
                return false;
        }

        #region checkListItem 

        public List<CheckListItemDef> GetChecklist()
        {
            if (checkListItems == null)
            {
                checkListItems = new List<CheckListItemDef>(); 

                // A null or empty WorkflowLog leaves the empty list cached, so later calls skip
                // deserializing.
                if (this.WorkflowLog == null) return checkListItems;
                if (this.WorkflowLog.Length == 0) return checkListItems;
                checkListItems = JsonConvert.DeserializeObject<List<CheckListItemDef>>(this.WorkflowLog, new JsonSerializerSettings());
            }
            return checkListItems;
        }

        public void SetCheckListStatus(bool value)
        {
            
            // The items are changed in place and then serialized back, so the stored JSON matches
            // the cache.
            var checkList = this.GetChecklist();
            foreach (var item in checkList) {
                item.Validated = value;
            }

            this.UpdateCheckList(checkList);
            this.checkListItems = checkList;
        }
        public bool isCheckListDone()
        {
            return (this.GetChecklist().All(x => x.Validated));
        }
        public void UpdateCheckList(List<CheckListItemDef> checkList)
        {
            this.WorkflowLog = JsonConvert.SerializeObject(checkList);
        }


        #region ReferenceChecking




        public CommentItemDto()
        {
        }
        #endregion

        #region Utils

        /// <summary>
        /// The same comment: the same object, or a saved comment (ID set) with the same ID, or an unsaved one at the same
        /// address (period, calculation type, group, item, column and section) with the same text.
        /// </summary>
        public bool IsEqualTo(CommentItemDto other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // Once either side has an ID, the IDs alone decide; ID 5 against an unsaved ID 0 gives
            // false even at the same address.
            if (ID != 0 || other.ID != 0) return ID == other.ID;
            return TaxPeriodID == other.TaxPeriodID && CalculationType == other.CalculationType && GroupName == other.GroupName
                   && ItemName == other.ItemName && ColumnName == other.ColumnName && Section == other.Section && Comment == other.Comment;
        }

        public bool IsAddressEqual(CellAddressingUtils.CellAddressBox cellAddress)
        {
            if (cellAddress == null)
            {
                return false;
            }
            // RowKey is the text of CalculationItemID, for example 42 becomes "42", or empty when
            // there is none.
            string RowKey = "";
            if (this.CalculationItemID.HasValue)
            {
                RowKey = this.CalculationItemID.ToString();
            }
            // ?.ToString() on these strings leaves null as null, so two null keys compare equal.
            if ((cellAddress.ColumnGroupKey == this.ColumnGroupKey?.ToString()))
            {
                if ((cellAddress.ColumnKey == this.ColumnKey?.ToString()) && (cellAddress.ItemName == this.ItemName) && (cellAddress.RowKey == RowKey) && (cellAddress.GroupName == this.GroupName) && (cellAddress.Section == this.Section))
                {
                    return true;
                }
            }
            // Without an item ID the address's RowKey is ignored: CalculationItemID null with
            // cellAddress.RowKey "12" still matches if the other fields do.
            if (RowKey == "")
            {
                if ((cellAddress.ColumnGroupKey == this.ColumnGroupKey?.ToString()))
                {
                    if ((cellAddress.ColumnKey == this.ColumnKey?.ToString()) && (cellAddress.ItemName == this.ItemName) && (cellAddress.GroupName == this.GroupName) && (cellAddress.Section == this.Section))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion



        public string GetFieldStringByName(string fieldName)
        {
            // Maps a display field name to its text; unknown names give an empty string.
            switch (fieldName)
            {
                case "CalculationType":
                    return this.CalculationType.ToString();
                case "GroupName":
                    return this.GroupName.ToString();
                case "ItemName":
                    return this.ItemName.ToString();
                case "ColumnName":
                    return this.ColumnName.ToString();
                case "ColumnGroupName":
                    return this.ColumnGroupName.ToString();
                case "Comment":
                    return this.Comment.ToString();
                case "CreatedByUser":
                    return this.CreatedByUser.ToString();
                case "DateCreated":
                    return this.DateCreated.ToString();
                case "CalculationState":
                    // A null CalculationState is returned as an empty string.
                    return this.CalculationState?.ToString() ?? "";
                case "ValueWhenSet":
                    return this.ValueWhenSet.ToString();
                case "CheckListValidated":
                    // Reading this property loads the checklist from WorkflowLog if it is not
                    // cached yet.
                    return this.CheckListValidated.ToString();
                case "Section":
                    return this.Section.ToString();
                default:
                    return "";
            }
        }


        //Checklist Item Definition--
        public class CheckListItemDef
        {
            [JsonProperty()]
            public bool Validated { get; set; }

            [JsonProperty()]
            public string Description { get; set; }

            [JsonProperty()]
            public int Order { get; set; }

           

            /// <summary>
            /// The private setters carry JsonProperty so Json.NET can restore them from
            /// WorkflowLog; in code only SetModifiedBy and ClearModifiedBy change them.
            /// </summary>
            [JsonProperty()]
            public DateTime DateModified { get; private set; }

            [JsonProperty()]
            public int ModifiedBy { get; private set; }
            
            /// <summary>
            /// Notes has no attribute, but Json.NET serializes public properties by default, so it
            /// is still written to WorkflowLog.
            /// </summary>
            public string Notes { get; set; } // New property for storing notes


            public void SetModifiedBy(int userID)
            {
                this.ModifiedBy = userID;
                // DateTime.Now stamps local time, which is what GetModifiedDate later shows.
                this.DateModified = DateTime.Now;
            }

            public void ClearModifiedBy()
            {
                // -1 is the same value GetModifiedByUser returns when no modifier is known.
                this.ModifiedBy = -1;
                this.DateModified = DateTime.Now; // Optional: Update the date as well
            }


            /// <summary>
            /// Starts as the construction time; deserialization overwrites it when the JSON carries
            /// a value.
            /// </summary>
            [JsonProperty()]
            public DateTime DateCreated { get; private set; } = DateTime.Now;
            
            
            [JsonProperty()]
            public int ForUser { get; set; } = -1;

            /// <summary>
            /// A public field, so Json.NET includes it in WorkflowLog as well; -1 is its default.
            /// </summary>
            public int dependsOnCheckList = -1;
            public CheckListItemDef()
            {

            }
        }




        #endregion
    }
}
