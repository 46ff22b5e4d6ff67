/*
 * Maps FixedRebate to the tbl_FixedRebate table in a configurable schema, naming each column and
 * its SQL type, marking the key as a database-generated identity and wiring four required
 * relationships. These fluent settings take precedence over the data annotations on FixedRebate
 * where both apply.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class FixedRebateConfiguration : EntityTypeConfiguration<FixedRebate>
    {
        /// <summary>
        /// Without an argument the table is placed in the dbo schema.
        /// </summary>
        public FixedRebateConfiguration()
            : this("dbo")
        {
        }

        public FixedRebateConfiguration(string schema) 
        {
            ToTable("tbl_FixedRebate", schema);
            HasKey(x => x.FixedRebateID);

            // Identity means the database assigns FixedRebateID on insert, and Entity Framework
            // reads the new value back into the entity after SaveChanges.
            Property(x => x.FixedRebateID).HasColumnName("FixedRebateID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CalcHeaderID).HasColumnName("CalcHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsRequired();
            // Precision 28 with scale 9 leaves 19 digits before the decimal point, so the default
            // 100 is stored as 100.000000000.
            Property(x => x.Percentage).HasColumnName("Percentage").HasColumnType("decimal").IsRequired().HasPrecision(28,9);
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            this.HasRequired(a => a.CalcHeader).WithMany(b => b.FixedRebate).HasForeignKey(c => c.CalcHeaderID).WillCascadeOnDelete(false);
            // Cascade delete is turned off for this and the other three relationships, so deleting
            // a calc header, calculation item or user does not remove the rebates that point at
            // it.
            this.HasRequired(a => a.CalculationItem).WithMany(b => b.FixedRebate).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);
            this.HasRequired(a => a.CreatedByUser).WithMany(b => b.FixedRebate_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);
            this.HasRequired(a => a.ModifiedByUser).WithMany(b => b.FixedRebate_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);
        }
    }
}
