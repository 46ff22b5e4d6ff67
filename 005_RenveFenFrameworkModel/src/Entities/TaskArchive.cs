/*
 * Links a user to a task header as an archive entry. The constructor generates the Guid key itself
 * with Guid.NewGuid, stamps local creation and modification times and marks the entry active.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Entities
{
    public class TaskArchive : ModifiedFieldsWithActiveBaseObject
    {
        #region Constructor
        public TaskArchive()
        {
            TaskArchiveID = Guid.NewGuid();
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
        }

        #endregion

        #region Assigned from DB

        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Task archive ID")]
        public Guid TaskArchiveID { get; set; }

        #endregion

        #region Fields

        [Required]
        [Display(Name = "User ID")]
        public int UserID { get; set; }

        [Required]
        [Display(Name = "Task header ID")]
        public Guid TaskHeaderID { get; set; }

        #endregion

        #region Navigation Properties

        public TaskHeader TaskHeader { get; set; }
        /// <summary>
        /// Navigation property for the user named by UserID.
        /// </summary>
        public User User_UserID { get; set; }

        #endregion
    }
}
