/*
 * Maps JournalPushingDefinition to tbl_JournalPushingDefinition: an identity key, template type,
 * settings text, edit audit columns, an Active flag, and a required link to a tax period. The
 * default constructor forwards the "dbo" schema.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.ModelConfiguration;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;

    /// <summary></summary>
    public class JournalPushingDefinitionConfiguration : EntityTypeConfiguration<JournalPushingDefinition>
    {
        /// <summary></summary>
        public JournalPushingDefinitionConfiguration()
            : this("dbo")
        {
        }

        /// <summary></summary>
        public JournalPushingDefinitionConfiguration(string schema)
        {
            ToTable("tbl_JournalPushingDefinition", schema);
            HasKey(x => x.ID);
            Property(x => x.TemplateType).HasColumnName(@"TemplateType").HasColumnType("varchar").IsRequired().IsUnicode(false).HasMaxLength(500);
            // Settings is required varchar(max) with no default given here, so every insert must
            // supply text. An empty string is accepted, but null is not.
            Property(x => x.Settings).HasColumnName(@"Settings").HasColumnType("varchar(max)").IsRequired().IsUnicode(false);

            Property(x => x.ID).HasColumnName(@"ID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // TaxPeriodID is the required key to TaxPeriod configured below. Cascade delete is
            // off, so a tax period that still has definitions cannot be deleted.
            Property(x => x.TaxPeriodID).HasColumnName(@"TaxPeriodID").HasColumnType("int").IsRequired();
            Property(x => x.LastEditDate).HasColumnName(@"LastEditDate").HasColumnType("datetime2").IsRequired();
            Property(x => x.LastEditBy).HasColumnName(@"LastEditBy").HasColumnType("varchar").IsRequired().IsUnicode(false).HasMaxLength(250);
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired().HasDefaultSqlValue("1");

            // Foreign keys
            HasRequired(a => a.TaxPeriod).WithMany(b => b.JournalPushingDefinition).HasForeignKey(c => c.TaxPeriodID).WillCascadeOnDelete(false);
        }
    }
}
