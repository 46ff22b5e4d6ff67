/*
 * Maps the ControlledForeignCompanyCalculation entity to a table of the same name for Entity
 * Framework 6. It sets the key, column names, SQL types and nullability, and wires the five
 * relationships to its header, currency, tax return year and company rows. The parameterless
 * constructor passes "dbo" to the schema overload, so the whole mapping is declared once, in the
 * second constructor.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class ControlledForeignCompanyCalculationConfiguration : EntityTypeConfiguration<ControlledForeignCompanyCalculation>
    {
        public ControlledForeignCompanyCalculationConfiguration()
            : this("dbo")
        {
        }

        public ControlledForeignCompanyCalculationConfiguration(string schema)
        {
            ToTable("ControlledForeignCompanyCalculation", schema);
            HasKey(x => x.Id);

            // Id is an identity column, so the database assigns it on insert and Entity Framework
            // does not send a value set on a new entity.
            Property(x => x.Id).HasColumnName("Id").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.ControlledForeignCompanyId).HasColumnName("ControlledForeignCompanyId").HasColumnType("int").IsRequired();
            Property(x => x.CalculationCalcHeaderId).HasColumnName("CalculationCalcHeaderId").HasColumnType("int").IsRequired();
            // IsOptional makes these NULL-able int columns, so a calculation can be saved with no
            // Ctc header, tax return year or currency. ControlledForeignCompanyId and
            // CalculationCalcHeaderId above are NOT NULL.
            Property(x => x.CtcCalcHeaderId).HasColumnName("CtcCalcHeaderId").HasColumnType("int").IsOptional();
            Property(x => x.TaxReturnYearId).HasColumnName("TaxReturnYearId").HasColumnType("int").IsOptional();
            Property(x => x.CurrencyId).HasColumnName("CurrencyId").HasColumnType("int").IsOptional();
            // The three exemption flags and UseLinkedCompanyValues are NOT NULL bit columns, each
            // given a "0" default through HasDefaultSqlValue.
            Property(x => x.FBEExemption1).HasColumnName("FBEExemption1").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.FBEExemption2).HasColumnName("FBEExemption2").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.FBEExemption3).HasColumnName("FBEExemption3").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.UseLinkedCompanyValues).HasColumnName("UseLinkedCompanyValues").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.DateUnlinkedDueToRollback).HasColumnName("DateUnlinkedDueToRollback").HasColumnType("datetime2").IsOptional();
            Property(x => x.ForeignCompanyCalculationBeforeEditsID).HasColumnName("ForeignCompanyCalculationBeforeEditsID").HasColumnType("int").IsOptional();
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime2").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime2").IsRequired();

            // Foreign keys
            HasOptional(a => a.CtcCalcHeader).WithMany(b => b.ControlledForeignCompanyCalculation_CtcCalcHeaderId).HasForeignKey(c => c.CtcCalcHeaderId).WillCascadeOnDelete(false);
            // Cascade delete is off for all five relationships, so removing a referenced header,
            // currency, year or company does not remove its calculation rows; those rows must be
            // deleted or repointed first. Each navigation pairs with its own inverse collection,
            // named after its foreign key column.
            HasOptional(a => a.Currency).WithMany(b => b.ControlledForeignCompanyCalculation).HasForeignKey(c => c.CurrencyId).WillCascadeOnDelete(false);
            HasOptional(a => a.TRYear).WithMany(b => b.ControlledForeignCompanyCalculation).HasForeignKey(c => c.TaxReturnYearId).WillCascadeOnDelete(false);
            // HasRequired matches the NOT NULL keys, so every calculation points to exactly one
            // calculation header and one controlled foreign company.
            HasRequired(a => a.CalculationCalcHeader).WithMany(b => b.ControlledForeignCompanyCalculation_CalculationCalcHeaderId).HasForeignKey(c => c.CalculationCalcHeaderId).WillCascadeOnDelete(false);
            HasRequired(a => a.ControlledForeignCompany).WithMany(b => b.ControlledForeignCompanyCalculation).HasForeignKey(c => c.ControlledForeignCompanyId).WillCascadeOnDelete(false);
        }
    }
}
