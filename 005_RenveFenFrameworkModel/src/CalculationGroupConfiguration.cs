/*
 * Maps the CalculationGroup entity onto the tbl_CalculationGroup table through Entity Framework's
 * fluent API. It gives each property its column name, SQL type, nullability and length. The
 * parameterless constructor chains into the schema constructor with "dbo", so the whole mapping is
 * built in one place. The three relationships at the end tie each group to a required calculation
 * template and to the users who created it and last changed it.
 */
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
	public class CalculationGroupConfiguration : EntityTypeConfiguration<CalculationGroup>
    {
        /// <summary>
        /// Used when no schema is given, so the mapping lands in dbo.tbl_CalculationGroup.
        /// </summary>
        public CalculationGroupConfiguration()
            : this("dbo")
        {
        }

        public CalculationGroupConfiguration(string schema)
        {
            ToTable("tbl_CalculationGroup", schema);
            HasKey(x => x.CalculationGroupID);

            // The database issues this key on insert, so a new group's CalculationGroupID stays 0
            // until SaveChanges reads the generated value back.
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.CalculationTemplateID).HasColumnName("CalculationTemplateID").HasColumnType("int").IsRequired();
            Property(x => x.Sequence).HasColumnName("Sequence").HasColumnType("int").IsRequired();
            // GroupCode is the only nullable column in this mapping. DisplayText below has the
            // same nvarchar(300) type but rejects null.
            Property(x => x.GroupCode).HasColumnName("GroupCode").HasColumnType("nvarchar").IsOptional().HasMaxLength(300);
            Property(x => x.Hidden).HasColumnName("Hidden").HasColumnType("bit").IsRequired();
            Property(x => x.DisplayText).HasColumnName("DisplayText").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.AllowChildren).HasColumnName("AllowChildren").HasColumnType("bit").IsRequired();
            Property(x => x.AllowEdit).HasColumnName("AllowEdit").HasColumnType("bit").IsRequired();
            Property(x => x.AllowSpecialIncome).HasColumnName("AllowSpecialIncome").HasColumnType("bit").IsRequired();
            Property(x => x.AllowDTCMap).HasColumnName("AllowDTCMap").HasColumnType("bit").IsRequired();
            Property(x => x.LinkedItems).HasColumnName("LinkedItems").HasColumnType("bit").IsRequired();
            Property(x => x.NegativeNumbers).HasColumnName("NegativeNumbers").HasColumnType("bit").IsRequired();
            Property(x => x.EnforceSign).HasColumnName("EnforceSign").HasColumnType("bit").IsRequired();
            Property(x => x.ForTemplate).HasColumnName("ForTemplate").HasColumnType("bit").IsRequired();
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.CalculationTemplate).WithMany(b => b.CalculationGroup).HasForeignKey(c => c.CalculationTemplateID).WillCascadeOnDelete(false);
            // Created-by and modified-by both point at User, so each gets its own inverse
            // collection on User to keep them as two separate relationships. Cascade is off on all
            // three relationships, so deleting a template or user that groups still reference is
            // not carried down to those groups; they must be reassigned or removed first.
            HasRequired(a => a.CreatedByUser).WithMany(b => b.CalculationGroup_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.CalculationGroup_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
        }
    }

}
