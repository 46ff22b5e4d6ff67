/*
 * Maps the RTLOBItem entity to the tbl_RTLOBItem table using Entity Framework's fluent API. It
 * sets column names, SQL types, nullability and a database-generated bigint key, and binds four
 * foreign keys to their parent entities. The parameterless constructor passes the dbo schema to
 * the main constructor.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class RTLOBItemConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<RTLOBItem>
    {         
        public RTLOBItemConfiguration()
            : this("dbo")
        {
        }
    
        public RTLOBItemConfiguration(string schema) 
        {
            this.ToTable("tbl_RTLOBItem", schema);
            this.HasKey(x => x.RTLOBItemID);

            this.Property(x => x.RTLOBItemID).HasColumnName(@"RTLOBItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(x => x.RTLOBHeaderID).HasColumnName(@"RTLOBHeaderID").HasColumnType("int").IsRequired();
            this.Property(x => x.CalculationGroupID).HasColumnName(@"CalculationGroupID").HasColumnType("int").IsRequired();
            this.Property(x => x.CalculationItemID).HasColumnName(@"CalculationItemID").HasColumnType("bigint").IsOptional();
            this.Property(x => x.TaxYearID).HasColumnName(@"TaxYearID").HasColumnType("int").IsRequired();
            // Precision 28 and scale 9 leave 19 digits before the decimal point and 9 after, so
            // 1234.5 is stored as 1234.500000000.
            this.Property(x => x.Value).HasColumnName(@"Value").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            // Cascade delete is off for all four relationships. Deleting a calculation item,
            // group, header or tax year that still has items therefore fails in the database, so
            // those items must be removed or repointed first. CalculationItemID is the only
            // nullable foreign key of the four.
            this.HasOptional(a => a.CalculationItem).WithMany(b => b.RTLOBItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            this.HasRequired(a => a.CalculationGroup).WithMany(b => b.RTLOBItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false);
            this.HasRequired(a => a.RTLOBHeader).WithMany(b => b.RTLOBItem).HasForeignKey(c => c.RTLOBHeaderID).WillCascadeOnDelete(false);
            this.HasRequired(a => a.TaxYear).WithMany(b => b.RTLOBItem).HasForeignKey(c => c.TaxYearID).WillCascadeOnDelete(false);         
            // A non-unique index on the header key speeds up loading all items of one header.
            this.HasIndex(x => x.RTLOBHeaderID).HasName("IX_tbl_RTLOBItem_RTLOBHeaderID");
        }
    }
}
