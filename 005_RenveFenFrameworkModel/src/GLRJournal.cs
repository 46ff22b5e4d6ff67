using System;
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

// WARNING: This file is auto generated and might be overwritten in the future, any changes you perform to it will be lost!

namespace RenveFen.Framework.Model
{
    // tbl_GLRJournal
    public class GLRJournal
    {
        /// <summary>
        /// GLRJournalID is the key; the value is assigned by the database on insert.
        /// </summary>
        [Key, Column(Order = 1), Required, Display(Name = "Glrj ournal ID")]
        public long GLRJournalID { get; set; } // GLRJournalID (Primary key)

        /// <summary>
        /// A journal belongs to one header, the same header that owns its debit and credit items.
        /// </summary>
        [Required, Display(Name = "Glrh eader ID")]
        public int GLRHeaderID { get; set; } // GLRHeaderID

        /// <summary>
        /// DRItemID and CRItemID both point at tbl_GLRItem, giving each journal one debit and one
        /// credit side.
        /// </summary>
        [Required, Display(Name = "Dri tem ID")]
        public long DRItemID { get; set; } // DRItemID

        /// <summary>
        /// Nothing here stops the credit item from being the same as the debit item.
        /// </summary>
        [Required, Display(Name = "Cri tem ID")]
        public long CRItemID { get; set; } // CRItemID

        /// <summary>
        /// Value is the local amount, stored at scale 9 by the configuration.
        /// </summary>
        [Required, Display(Name = "Value")]
        public decimal Value { get; set; } // Value

        /// <summary>
        /// Swap starts false; its effect is decided by code that reads the journal.
        /// </summary>
        [Required, Display(Name = "Swap")]
        public bool Swap { get; set; } // Swap

        /// <summary>
        /// FCValue is the foreign-currency counterpart of Value and is required as well.
        /// </summary>
        [Required, Display(Name = "Fcv alue")]
        public decimal FCValue { get; set; } // FCValue

        [Required, Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; } // CreatedByUserID

        [Required, Display(Name = "Date created")]
        public System.DateTime DateCreated { get; set; } // DateCreated

        [Required, Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; } // ModifiedByUserID

        [Required, Display(Name = "Date modified")]
        public System.DateTime DateModified { get; set; } // DateModified

        [Required, Display(Name = "Active")]
        public bool Active { get; set; } // Active

        /// <summary>
        /// The two additional data fields are free text of unlimited length, one per side of the
        /// journal.
        /// </summary>
        [Display(Name = "Additional data credit")]
        public string AdditionalDataCredit { get; set; } // AdditionalDataCredit

        [Display(Name = "Additional data debit")]
        public string AdditionalDataDebit { get; set; } // AdditionalDataDebit

        // Foreign keys

        /// <summary>
        /// Parent GLRHeader pointed by [tbl_GLRJournal].([GLRHeaderID]) (FK_tbl_GLRJournal_tbl_GLRHeader)
        /// </summary>
        public GLRHeader GLRHeader { get; set; } // FK_tbl_GLRJournal_tbl_GLRHeader

        /// <summary>
        /// Parent GLRItem pointed by [tbl_GLRJournal].([CRItemID]) (FK_tbl_GLRJournal_tbl_GLRItem)
        /// </summary>
        public GLRItem CRItem { get; set; } // FK_tbl_GLRJournal_tbl_GLRItem

        /// <summary>
        /// Parent GLRItem pointed by [tbl_GLRJournal].([DRItemID]) (FK_tbl_GLRJournal_tbl_GLRItem1)
        /// </summary>
        public GLRItem DRItem { get; set; } // FK_tbl_GLRJournal_tbl_GLRItem1

        /// <summary>
        /// Parent User pointed by [tbl_GLRJournal].([CreatedByUserID]) (FK_tbl_GLRJournal_tbl_User)
        /// </summary>
        public User CreatedByUser { get; set; } // FK_tbl_GLRJournal_tbl_User

        /// <summary>
        /// Parent User pointed by [tbl_GLRJournal].([ModifiedByUserID]) (FK_tbl_GLRJournal_tbl_User1)
        /// </summary>
        public User ModifiedByUser { get; set; } // FK_tbl_GLRJournal_tbl_User1

        /// <summary>
        /// Sets defaults so a new journal is active and stamped before it is saved.
        /// </summary>
        public GLRJournal()
        {
            // Matches the column's required bit, so an unset flag still saves as false.
            Swap = false;
            // DateCreated and DateModified use local server time, not UTC, and are read
            // separately, so they may differ slightly.
            DateCreated = System.DateTime.Now;
            DateModified = System.DateTime.Now;
            // New rows are active; deactivation is done by setting Active to false rather than
            // deleting.
            Active = true;
        }
    }
}
