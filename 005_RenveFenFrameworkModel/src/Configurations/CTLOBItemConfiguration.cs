/*
 * Maps the CTLOBItem entity to tbl_CTLOBItem in the same shape as the CTL item mapping. Each row
 * holds a value and an FC value per calculation group and tax year under a required CTLOB header,
 * with an optional calculation item. Unlike that mapping, it declares no row-version column.
 */
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class CTLOBItemConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<CTLOBItem>
    {
        public CTLOBItemConfiguration() : this("dbo")
        {
        }

        public CTLOBItemConfiguration(string schema)
        {
            ToTable("tbl_CTLOBItem", schema);
            HasKey(x => x.CTLOBItemID);
            // The database assigns this bigint identity key on insert.
            Property(x => x.CTLOBItemID).HasColumnName("CTLOBItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CTLOBHeaderID).HasColumnName("CTLOBHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
            Property(x => x.TaxYearID).HasColumnName("TaxYearID").HasColumnType("int").IsRequired();
            // With precision 28 and scale 9, a value of 1234.5 is stored as 1234.500000000.
            Property(x => x.Value).HasColumnName("Value").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.FCValue).HasColumnName("FCValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);

            HasOptional(a => a.CalculationItem).WithMany(b => b.CTLOBItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            HasRequired(a => a.CalculationGroup).WithMany(b => b.CTLOBItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            // Without cascade, a CTLOB header, group, tax year or calculation item cannot be
            // deleted while items still reference it, so remove the items first.
            HasRequired(a => a.CTLOBHeader).WithMany(b => b.CTLOBItem).HasForeignKey(c => c.CTLOBHeaderID).WillCascadeOnDelete(false);
            HasRequired(a => a.TaxYear).WithMany(b => b.CTLOBItem).HasForeignKey(c => c.TaxYearID).WillCascadeOnDelete(false);
            // This non-unique index on the header key is used to fetch a header's items.
            HasIndex(x => x.CTLOBHeaderID).HasName("IX_tbl_CTLOBItem_CTLOBHeaderID");
        }
    }
}
