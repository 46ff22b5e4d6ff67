/*
 * Maps CalcDocumentItem to tbl_CalcDocumentItem, attaching one CalcDocument to a tax period,
 * calculation type, calculation group and optional calculation item, with a Sequence number. It
 * configures the required document and type relationships and two unique indexes: one limits how
 * often a document can be attached to the same target, the other fixes the ordering of documents
 * attached there.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using System.Linq.Expressions;
using RenveFen.Framework.Model.Infrastructure;

namespace RenveFen.Framework.Model.Configurations
{
    public class CalcDocumentItemConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<RenveFen.Framework.Model.Entities.CalcDocumentItem>
    {
        /// <summary>
        /// Uses dbo unless a schema is passed to the second constructor.
        /// </summary>
        public CalcDocumentItemConfiguration() : this("dbo") { }
        public CalcDocumentItemConfiguration(string schema)
        {
            ToTable("tbl_CalcDocumentItem", schema);

            HasKey(x => x.Id);

            Property(x => x.Id)
                .HasColumnName("CalcDocumentItemID")
                .HasColumnType("bigint")
                .IsRequired()
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);

            Property(x => x.TaxPeriodId)
                .HasColumnName("TaxPeriodID")
                .HasColumnType("int")
                .IsRequired();

            Property(x => x.CalculationTypeId)
                .HasColumnName("CalculationTypeID")
                .HasColumnType("int")
                .IsRequired();

            Property(x => x.CalculationGroupID)
                .HasColumnName("CalculationGroupID")
                .HasColumnType("int")
                .IsRequired();

            Property(x => x.CalculationItemID)
                .HasColumnName("CalculationItemID")
                .HasColumnType("bigint")
                .IsOptional();

            // Given "0" through the HasDefaultSqlValue extension; the second unique index below is
            // what makes this value matter.
            Property(x => x.Sequence)
                .HasColumnName("Sequence")
                .HasColumnType("int")
                .IsRequired()
                .HasDefaultSqlValue("0");

            // bigint to match the identity key of CalcDocument.
            Property(x => x.CalcDocumentId)
                 .HasColumnName("CalcDocumentID")
                 .HasColumnType("bigint")
                 .IsRequired();

            // Items appear in the owning document's CalcDocumentItem collection, and with cascade
            // off a document cannot be deleted while items still reference it.
            HasRequired(a => a.CalcDocument).WithMany(b=>b.CalcDocumentItem)
               .HasForeignKey(c => c.CalcDocumentId).WillCascadeOnDelete(false);

            HasRequired(a => a.CalculationType).WithMany()
               .HasForeignKey(c => c.CalculationTypeId).WillCascadeOnDelete(false);

            // At most one row per document for each period, type, group and item, so the same
            // document cannot be attached twice to the same target; a null item counts as a
            // matching value.
            HasIndex(x => new
            {
                x.TaxPeriodId,
                x.CalculationTypeId,
                x.CalculationGroupID,
                x.CalculationItemID,
                x.CalcDocumentId
            })
              .HasName("IX_tbl_CalcDocumentItem_Unique").IsUnique();


            // Sequence must differ among rows that share period, type, group and item. For
            // example, two documents attached to the same target and both left at 0 collide, so
            // the second needs Sequence 1.
            HasIndex(x => new
            {
                x.TaxPeriodId,
                x.CalculationTypeId,
                x.CalculationGroupID,
                x.CalculationItemID,
                x.Sequence
            })
               .HasName("IX_tbl_CalcDocumentItem_Unique_2").IsUnique();

        }
    }
}
