/*
 * Maps TRDTCHistory to tbl_TRDTCHistory with the EF6 fluent API. Each row belongs to exactly one
 * TRDTCItem through the required TRDTCItemID foreign key, and the parameterless constructor uses
 * the "dbo" schema.
 */
using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using RenveFen.Framework.Model.Infrastructure;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class TRDTCHistoryConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<TRDTCHistory>
    {
        public TRDTCHistoryConfiguration() : this("dbo") { }

        public TRDTCHistoryConfiguration(string schema)
        {
            ToTable("tbl_TRDTCHistory", schema);
            HasKey(x => x.TRDTCHistoryID);
            //Properties
            Property(x => x.TRDTCHistoryID).IsRequired().HasColumnName(@"TRDTCHistoryID").HasColumnType("bigint").HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.TRDTCItemID).IsRequired().HasColumnName(@"TRDTCItemID").HasColumnType("bigint");
            // Sequence and Journal are required but get defaults through the HasDefaultSqlValue
            // and HasEmptyStringDefaultSqlValue helpers: "0" for Sequence and the empty-string
            // helper for Journal.
            Property(x => x.Sequence).IsRequired().HasDefaultSqlValue("0").HasColumnName(@"Sequence").HasColumnType("int");
            // Operation is capped at 20 characters, and Journal and CRDisplayText at 100. EF's
            // validation rejects longer strings when saving.
            Property(x => x.Operation).IsRequired().HasColumnName(@"Operation").HasColumnType("nvarchar").HasMaxLength(20);
            Property(x => x.Journal).IsRequired().HasEmptyStringDefaultSqlValue().HasColumnName(@"Journal").HasColumnType("nvarchar").HasMaxLength(100);
            Property(x => x.CRDisplayText).IsOptional().HasColumnName(@"CRDisplayText").HasColumnType("nvarchar").HasMaxLength(100);
            // The four decimal(28,9) columns are each optional, so any one of them may be NULL
            // independently of its partner.
            Property(x => x.FromTD).IsOptional().HasColumnName(@"FromTD").HasColumnType("decimal").HasPrecision(28,9);
            Property(x => x.ToTD).IsOptional().HasColumnName(@"ToTD").HasColumnType("decimal").HasPrecision(28,9);
            Property(x => x.FromRate).IsOptional().HasColumnName(@"FromRate").HasColumnType("decimal").HasPrecision(28,9);
            Property(x => x.ToRate).IsOptional().HasColumnName(@"ToRate").HasColumnType("decimal").HasPrecision(28,9);
            // Unlike the other text columns, SchemaDT and SchemaCT set no maximum length.
            Property(x => x.SchemaDT).HasColumnName("SchemaDT").HasColumnType("nvarchar").IsOptional();
            Property(x => x.SchemaCT).HasColumnName("SchemaCT").HasColumnType("nvarchar").IsOptional();
            //Navigations
            HasRequired(a => a.TRDTCItem).WithMany(b => b.TRDTCHistory).HasForeignKey(c => c.TRDTCItemID).WillCascadeOnDelete(false);
            // The TRDTCItem relationship does not cascade, so an item that still has history rows
            // cannot be deleted first. This index serves lookups of history by item.
            HasIndex(x => x.TRDTCItemID).HasName("IX_tbl_TRDTCHistory_TRDTCItemID");
        }
    }
}
