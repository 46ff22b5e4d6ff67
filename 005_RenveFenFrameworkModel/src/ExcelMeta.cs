/*
 * Holds one ExcelMeta record: a Guid key, a calculation type and ID, an item type and ID, audit
 * user IDs and timestamps, and an active flag, plus navigation links to the creating and modifying
 * User. The constructor fills the key, both timestamps, the item type and the flag, so a new
 * instance needs only the calculation and item values and user IDs before saving.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    //Strongly typed object representing model for table: ExcelMeta

	public class ExcelMeta
	{
        [Key, Column(Order=1), Required, Display(Name = "Excel meta ID")]
        public System.Guid ExcelMetaID { get; set; } 

        /// <summary>
        /// AllowEmptyStrings=true lets an empty string pass validation, while null still fails
        /// Required.
        /// </summary>
        [MaxLength(10), StringLength(10), Required(AllowEmptyStrings=true), Display(Name = "Calculation type")]
        public string CalculationType { get; set; } 

        [Required, Display(Name = "Calculation ID")]
        public int CalculationID { get; set; } 

        [MaxLength(50), StringLength(50), Required(AllowEmptyStrings=true), Display(Name = "Item type")]
        public string ItemType { get; set; } 

        [Required, Display(Name = "Item ID")]
        public long ItemID { get; set; } 

        [Required, Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; } 

        [Required, Display(Name = "Date created")]
        public System.DateTime DateCreated { get; set; } 

        [Required, Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; } 

        [Required, Display(Name = "Date modified")]
        public System.DateTime DateModified { get; set; } 

        [Required, Display(Name = "Active")]
        public bool Active { get; set; } 



		// Foreign keys

		public User CreatedByUser { get; set; } // FK_ExcelMeta_User_CreatedByUserID

		/// <summary>
		/// Both User links are filled through CreatedByUserID and ModifiedByUserID as mapped in
		/// ExcelMetaConfiguration.
		/// </summary>
		public User ModifiedByUser { get; set; } // FK_ExcelMeta_User_ModifiedByUserID

		public ExcelMeta()
        {
			// The key is made client side, matching DatabaseGeneratedOption.None in the mapping.
			ExcelMetaID = System.Guid.NewGuid();
			// An empty string here meets Required(AllowEmptyStrings=true) without the caller
			// setting a type.
			ItemType = "";
			DateCreated = System.DateTime.Now;
			// DateTime.Now is called twice, so the two stamps can differ by a few ticks.
			DateModified = System.DateTime.Now;
			Active = true;
        }
    }
	
}
