/*
 * Holds one mine type: an integer key, a name of up to 20 characters, and the same audit fields as
 * Organisation, plus links to the creating and modifying users. MineTypeConfiguration maps it to
 * tbl_MineType.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    public class MineType
    {
        [Key, Column(Order = 1)]
        [Display(Name = "Mine type ID")]
        [Required]
        public int MineTypeID { get; set; }	
        /// <summary>
        /// AllowEmptyStrings lets validation accept an empty name while still refusing null.
        /// </summary>
        [Display(Name = "Type name")]
        [Required(AllowEmptyStrings = true)]
        [StringLength(20)]
        [MaxLength(20)]
        public string TypeName { get; set; }	
        [Display(Name = "Created by user ID")]
        [Required]
        public int CreatedByUserID { get; set; }
        [Display(Name = "Date created")]
        [Required]
        public DateTime DateCreated { get; set; }
        [Display(Name = "Modified by user ID")]
        [Required]
        public int ModifiedByUserID { get; set; }
        [Display(Name = "Date modified")]
        [Required]
        public DateTime DateModified { get; set; }
        [Display(Name = "Active")]
        [Required]
        public bool Active { get; set; }	
			
        // ForeignKeys
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }

        /// <summary>
        /// Both dates start at local clock time, so a new entity never carries DateTime.MinValue,
        /// which falls below the SQL datetime range that starts in 1753. New rows also start
        /// active.
        /// </summary>
        public MineType()
        {
            //Primitives
            DateCreated = DateTime.Now;	
            DateModified = DateTime.Now;	
            Active = true;	
        }
    }
}
