/*
 * Maps IntegrationDefinition to tbl_IntegrationDefinition with an identity key, column types and
 * two foreign keys: one to an IntegrationColumn and one to a workbook. The default constructor
 * only forwards the "dbo" schema.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.ModelConfiguration;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;

    /// <summary></summary>
    public class IntegrationDefinitionConfiguration : EntityTypeConfiguration<IntegrationDefinition>
    {
        /// <summary></summary>
        public IntegrationDefinitionConfiguration()
            : this("dbo")
        {
        }

        /// <summary></summary>
        public IntegrationDefinitionConfiguration(string schema)
        {
            ToTable("tbl_IntegrationDefinition", schema);
            HasKey(x => x.ID);

            Property(x => x.ID).HasColumnName(@"ID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.EffectiveDate).HasColumnName(@"EffectiveDate").HasColumnType("datetime2").IsRequired();
            // This key is nullable because IntegrationColumn requires its definition. The
            // definition row must therefore exist before its columns do, and only afterwards can
            // it name one of them here.
            Property(x => x.UniqueIdentifierIntegrationColumnID).HasColumnName(@"UniqueIdentifierIntegrationColumnID").HasColumnType("int").IsOptional();
            Property(x => x.WorkBookID).HasColumnName(@"WorkBookID").HasColumnType("int").IsRequired();
            Property(x => x.SheetName).HasColumnName(@"SheetName").HasColumnType("varchar").IsRequired().IsUnicode(false).HasMaxLength(250);
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired().HasDefaultSqlValue("1");
            Property(x => x.IsReconSheet).HasColumnName(@"IsReconSheet").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.Settings).HasColumnName(@"Settings").HasColumnType("varchar(max)").IsRequired().IsUnicode(false).HasEmptyStringDefaultSqlValue();

            // Foreign keys
            HasOptional(a => a.UniqueIdentifierIntegrationColumn).WithMany(b => b.IntegrationDefinition_UniqueIdentifierIntegrationColumnID).HasForeignKey(c => c.UniqueIdentifierIntegrationColumnID).WillCascadeOnDelete(false);
            // A definition must belong to a workbook. Cascade delete is off on both keys, so
            // deleting a workbook or the referenced column fails while definitions still point at
            // it. Cascading here would also close a cycle with the column's required key back to
            // its definition.
            HasRequired(a => a.Workbook).WithMany(b => b.IntegrationDefinition).HasForeignKey(c => c.WorkBookID).WillCascadeOnDelete(false);
        }
    }
}
