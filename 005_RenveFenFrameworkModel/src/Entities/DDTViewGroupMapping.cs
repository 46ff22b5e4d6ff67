/*
 * Join entity pairing one DDTView with one Group, so a view can relate to many groups and a group
 * to many views.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model.Entities
{
                        /// <summary>
                        /// Has no constructor or defaults; the IDs are ints that stay 0 and the
                        /// navigations stay null until assigned or loaded.
                        /// </summary>
                        public class DDTViewGroupMapping
    {
        #region Properties

                                [Key]
                                        [Required]
								[Column(Order = 1)]
								[Display(Name = "Ddtv iew group mapping ID")]
                                        public int DDTViewGroupMappingId { get; set; }

                                        [Required]
								[Display(Name = "Ddtv iew ID")]
                                        public int DDTViewId { get; set; }

                                        [Required]
								[Display(Name = "Group ID")]
                                        public int GroupId { get; set; }


        #endregion

        #region Relationships
                    public DDTView DDTView { get; set; }

                public Group Group { get; set; }



        #endregion
            }

}
