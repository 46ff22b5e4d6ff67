/*
 * Maps DDTItem onto tbl_DDTItem: a bigint identity key, current and previous year values stored as
 * decimal(28,9), audit user and date columns, and five required foreign keys to calculation group,
 * calculation item, view and two users. Every relationship is configured without cascade delete,
 * so the referenced rows outlive their items. Like the other configurations here, it shapes the
 * model only after it is registered with a model builder.
 */
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class DDTItemConfiguration : EntityTypeConfiguration<DDTItem>
    {
        public DDTItemConfiguration() : this("dbo")
        {
        }

        public DDTItemConfiguration(string schema)
        {
            ToTable("tbl_DDTItem", schema);
            HasKey(x => x.DDTItemID);

            // The bigint key allows IDs past the int limit of 2,147,483,647, and
            // DDTMapping.DDTItemID is mapped as bigint to match it.
            Property(x => x.DDTItemID).HasColumnName("DDTItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.DDTViewID).HasColumnName("DDTViewID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsRequired();
            // Precision 28 with scale 9 leaves 19 digits before the decimal point, so values must
            // stay below 10^19 in magnitude. A value such as 12.3456789012 has more than nine
            // decimals and cannot be stored exactly.
            Property(x => x.CurrentYearValue).HasColumnName("CurrentYearValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            // The previous-year values are optional, so a row can exist with no prior-year figure,
            // while both current-year values are required.
            Property(x => x.PreviousYearValue).HasColumnName("PreviousYearValue").HasColumnType("decimal").IsOptional().HasPrecision(28, 9);
            Property(x => x.FCCurrentYearValue).HasColumnName("FCCurrentYearValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.FCPreviousYearValue).HasColumnName("FCPreviousYearValue").HasColumnType("decimal").IsOptional().HasPrecision(28, 9);
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.CalculationGroup).WithMany(b => b.DDTItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false); // FK_DDTItem_CalculationGroup
            HasRequired(a => a.CalculationItem).WithMany(b => b.DDTItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false); // FK_DDTItem_CalculationItem
            // Both audit relationships target the user type, so each uses its own inverse
            // collection to keep the two foreign keys apart.
            HasRequired(a => a.CreatedByUser).WithMany(b => b.DDTItem_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_DDTItem_User_CreatedByUserID
            HasRequired(a => a.DDTView).WithMany(b => b.DDTItem).HasForeignKey(c => c.DDTViewID).WillCascadeOnDelete(false); // FK_DDTItem_DDTView
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.DDTItem_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_DDTItem_User_ModifiedByUserID
        }
    }

}
