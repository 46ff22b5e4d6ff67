/*
 * Models a row that links one Group to one Company at an integer Sequence, with an Active flag and
 * created/modified audit fields, and maps it onto tbl_GroupCompanyOrder through Entity Framework 6
 * fluent configuration. The entity class carries validation and display annotations.
 * GroupCompanyOrderConfiguration sets the column names, SQL types, the identity key and four
 * required foreign keys, one to the Group, one to the Company and two to User.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class GroupCompanyOrder
    {
        [Key]
        [Column(Order = 1)]
        [Required]
        [Display(Name = "Group company order ID")]
        public int GroupCompanyOrderID { get; set; }
        [Required]
        [Display(Name = "Group ID")]
        public int GroupID { get; set; }
        [Required]
        [Display(Name = "Company ID")]
        public int CompanyID { get; set; }
        [Required]
        [Display(Name = "Sequence")]
        public int Sequence { get; set; }
        [Required]
        [Display(Name = "Created by user ID")]
        public int CreatedByUserID { get; set; }
        [Required]
        [Display(Name = "Date created")]
        public DateTime DateCreated { get; set; }
        [Required]
        [Display(Name = "Modified by user ID")]
        public int ModifiedByUserID { get; set; }
        [Required]
        [Display(Name = "Date modified")]
        public DateTime DateModified { get; set; }
        [Required]
        [Display(Name = "Active")]
        public bool Active { get; set; }


        public Company Company { get; set; }
        public Group Group { get; set; }
        public User CreatedByUser { get; set; }
        public User ModifiedByUser { get; set; }

        /// <summary>
        /// New instances get values the database will accept. Both timestamps come from separate
        /// DateTime.Now calls, so they are local time and may differ by a few ticks. A non-default
        /// date matters because SQL datetime columns cannot store DateTime.MinValue.
        /// CreatedByUserID and ModifiedByUserID stay 0 here, so the caller sets them to existing
        /// user IDs before saving.
        /// </summary>
        public GroupCompanyOrder()
        {
            Sequence = 0;
            DateCreated = DateTime.Now;
            DateModified = DateTime.Now;
            Active = true;
        }


    }
    public class GroupCompanyOrderConfiguration : EntityTypeConfiguration<GroupCompanyOrder>
    {
        /// <summary>
        /// The parameterless form maps into the dbo schema, and the other constructor lets the same
        /// mapping target a different schema.
        /// </summary>
        public GroupCompanyOrderConfiguration()
            : this("dbo")
        {
        }

        public GroupCompanyOrderConfiguration(string schema)
        {
            ToTable("tbl_GroupCompanyOrder", schema);
            HasKey(x => x.GroupCompanyOrderID);

            // Identity means the database assigns the key on insert and EF reads it back after
            // SaveChanges, so a key set on a new instance is not used.
            Property(x => x.GroupCompanyOrderID).HasColumnName("GroupCompanyOrderID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.GroupID).HasColumnName("GroupID").HasColumnType("int").IsRequired();
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            Property(x => x.Sequence).HasColumnName("Sequence").HasColumnType("int").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.Company).WithMany(b => b.GroupCompanyOrder).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);
            // Every relationship here is required and has cascade delete turned off. A Company,
            // Group or User that an order row still refers to cannot be deleted until that row is
            // removed or pointed elsewhere. The two User links use separate inverse collections so
            // EF keeps created-by and modified-by apart.
            HasRequired(a => a.CreatedByUser).WithMany(b => b.GroupCompanyOrder_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.Group).WithMany(b => b.GroupCompanyOrder).HasForeignKey(c => c.GroupID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.GroupCompanyOrder_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
        }
    }
}
