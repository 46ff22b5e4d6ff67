/*
 * Maps the DISBSItem entity onto tbl_DISBSItem for Entity Framework 6. Each item row belongs to
 * one DISBSView and refers to one CalculationGroup and one CalculationItem. It holds current-year
 * and previous-year amounts in two sets of columns, plain and FC-prefixed, and records the User
 * who created it and the User who modified it. All five foreign keys are required, and none of
 * them cascades on delete.
 */
namespace RenveFen.Framework.Model
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;

    public class DISBSItemConfiguration : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<DISBSItem>
    {
        public DISBSItemConfiguration()
            : this("dbo")
        {
        }

        public DISBSItemConfiguration(string schema)
        {
            ToTable("tbl_DISBSItem", schema);
            HasKey(x => x.DISBSItemID);
            // DISBSItemID and CalculationItemID are bigint columns, while the view and group keys
            // stay int.
            Property(x => x.DISBSItemID).HasColumnName("DISBSItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.DISBSViewID).HasColumnName("DISBSViewID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsRequired();
            // Precision 28 with scale 9 leaves 19 digits before the decimal point. For example,
            // 12.3456789012 keeps only 12.345678901 once stored.
            Property(x => x.CurrentYearValue).HasColumnName("CurrentYearValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            // The previous-year columns are optional and may hold NULL, while both current-year
            // columns are required.
            Property(x => x.PreviousYearValue).HasColumnName("PreviousYearValue").HasColumnType("decimal").IsOptional().HasPrecision(28,9);
            Property(x => x.FCCurrentYearValue).HasColumnName("FCCurrentYearValue").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.FCPreviousYearValue).HasColumnName("FCPreviousYearValue").HasColumnType("decimal").IsOptional().HasPrecision(28,9);
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasRequired(a => a.CalculationGroup).WithMany(b => b.DISBSItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false); // FK_DISBSItem_CalculationGroup
            HasRequired(a => a.CalculationItem).WithMany(b => b.DISBSItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false); // FK_DISBSItem_CalculationItem
            // As on DISBSHeader, the two User links use separate inverse collections on User, so
            // CreatedByUserID and ModifiedByUserID stay distinct relationships.
            HasRequired(a => a.CreatedByUser).WithMany(b => b.DISBSItem_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_DISBSItem_User
            HasRequired(a => a.DISBSView).WithMany(b => b.DISBSItem).HasForeignKey(c => c.DISBSViewID).WillCascadeOnDelete(false); // FK_DISBSItem_DISBSView
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.DISBSItem_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_DISBSItem_User1
        }
    }
    // DISBSItem
}
