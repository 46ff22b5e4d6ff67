/*
 * Maps ControlledForeignCompanyCalculation to its table for Entity Framework 6. It sets the column
 * names, SQL types and nullability, and makes Id an identity key. It also declares five foreign
 * keys, none of which cascades on delete.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    // ControlledForeignCompanyCalculation
    public class ControlledForeignCompanyCalculationConfiguration : EntityTypeConfiguration<ControlledForeignCompanyCalculation>
    {
        /// <summary>
        /// Without an argument, the table is placed in the dbo schema.
        /// </summary>
        public ControlledForeignCompanyCalculationConfiguration()
            : this("dbo")
        {
        }

        public ControlledForeignCompanyCalculationConfiguration(string schema)
        {
            ToTable("ControlledForeignCompanyCalculation", schema);
            HasKey(x => x.Id);

            // Identity means the database assigns Id on insert. Any value set on a new entity is
            // not used.
            Property(x => x.Id).HasColumnName(@"Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.ControlledForeignCompanyId).HasColumnName(@"ControlledForeignCompanyId").HasColumnType("int").IsRequired();
            Property(x => x.CalculationCalcHeaderId).HasColumnName(@"CalculationCalcHeaderId").HasColumnType("int").IsRequired();
            Property(x => x.CtcCalcHeaderId).HasColumnName(@"CtcCalcHeaderId").HasColumnType("int").IsOptional();
            Property(x => x.TaxReturnYearId).HasColumnName(@"TaxReturnYearId").HasColumnType("int").IsOptional();
            Property(x => x.CurrencyId).HasColumnName(@"CurrencyId").HasColumnType("int").IsOptional();
            Property(x => x.FBEExemption1).HasColumnName(@"FBEExemption1").HasColumnType("bit").IsRequired();
            Property(x => x.FBEExemption2).HasColumnName(@"FBEExemption2").HasColumnType("bit").IsRequired();
            Property(x => x.FBEExemption3).HasColumnName(@"FBEExemption3").HasColumnType("bit").IsRequired();
            Property(x => x.UseLinkedCompanyValues).HasColumnName(@"UseLinkedCompanyValues").HasColumnType("bit").IsRequired();
            // The date columns use datetime2. A null DateUnlinkedDueToRollback is allowed.
            Property(x => x.DateUnlinkedDueToRollback).HasColumnName(@"DateUnlinkedDueToRollback").HasColumnType("datetime2").IsOptional();
            Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime2").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName(@"ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName(@"DateModified").HasColumnType("datetime2").IsRequired();

            // Foreign keys
            HasOptional(a => a.CtcCalcHeader).WithMany(b => b.ControlledForeignCompanyCalculation_CtcCalcHeaderId).HasForeignKey(c => c.CtcCalcHeaderId).WillCascadeOnDelete(false); // FK_dbo.ControlledForeignCompanyCalculation_dbo.CalcHeader_CtcCalcHeaderId
            // The optional links are nullable. Without cascade, deleting a Currency, TRYear or CTC
            // header does not delete calculation rows.
            HasOptional(a => a.Currency).WithMany(b => b.ControlledForeignCompanyCalculation).HasForeignKey(c => c.CurrencyId).WillCascadeOnDelete(false); // FK_dbo.ControlledForeignCompanyCalculation_dbo.Currency_CurrencyId
            HasOptional(a => a.TRYear).WithMany(b => b.ControlledForeignCompanyCalculation).HasForeignKey(c => c.TaxReturnYearId).WillCascadeOnDelete(false); // FK_dbo.ControlledForeignCompanyCalculation_dbo.TRYear_TaxReturnYearId
            // Both header keys point at CalcHeader. Each uses its own inverse collection so Entity
            // Framework keeps the two relationships apart. The calculation header is required, and
            // the CTC header on the line above is optional.
            HasRequired(a => a.CalculationCalcHeader).WithMany(b => b.ControlledForeignCompanyCalculation_CalculationCalcHeaderId).HasForeignKey(c => c.CalculationCalcHeaderId).WillCascadeOnDelete(false); // FK_dbo.ControlledForeignCompanyCalculation_dbo.CalcHeader_CalculationCalcHeaderId
            // A calculation always belongs to one controlled foreign company. Because cascade is
            // off, the database refuses to delete a company that still has calculations.
            HasRequired(a => a.ControlledForeignCompany).WithMany(b => b.ControlledForeignCompanyCalculation).HasForeignKey(c => c.ControlledForeignCompanyId).WillCascadeOnDelete(false); // FK_dbo.ControlledForeignCompanyCalculation_dbo.ControlledForeignCompany_ControlledForeignCompanyId
        }
    }

}
