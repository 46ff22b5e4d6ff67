/*
 * Maps the CTLItem entity to tbl_CTLItem. Each row holds a value and an FC value for one
 * calculation group and tax year under a required CTL header, and it can optionally be tied to a
 * calculation item. None of the four links cascades on delete, and a non-unique index on the
 * header key serves lookups of a header's items.
 */
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class CTLItemConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<CTLItem>
    {
        public CTLItemConfiguration() : this("dbo")
        {
        }

        public CTLItemConfiguration(string schema)
        {
            ToTable("tbl_CTLItem", schema);
            HasKey(x => x.CTLItemID);
            Property(x => x.CTLItemID).HasColumnName("CTLItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CTLHeaderID).HasColumnName("CTLHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
            Property(x => x.TaxYearID).HasColumnName("TaxYearID").HasColumnType("int").IsRequired();
            // This column has 28 digits in total, 9 of them after the decimal point, the same as
            // the other calculation tables.
            Property(x => x.Value).HasColumnName("Value").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.FCValue).HasColumnName("FCValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            // IsRowVersion makes this a concurrency token maintained by the database. Updates and
            // deletes include it in their WHERE clause, so if the row changed after it was read,
            // Entity Framework throws a concurrency exception instead of overwriting it.
            Property(x => x.RowVersion).HasColumnName("RowVersion").IsRowVersion();

            HasOptional(a => a.CalculationItem).WithMany(b => b.CTLItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            HasRequired(a => a.CalculationGroup).WithMany(b => b.CTLItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            HasRequired(a => a.CTLHeader).WithMany(b => b.CTLItem).HasForeignKey(c => c.CTLHeaderID).WillCascadeOnDelete(false);
            HasRequired(a => a.TaxYear).WithMany(b => b.CTLItem).HasForeignKey(c => c.TaxYearID).WillCascadeOnDelete(false);
            HasIndex(x => x.CTLHeaderID).HasName("IX_tbl_CTLItem_CTLHeaderID");
        }
    }
}
