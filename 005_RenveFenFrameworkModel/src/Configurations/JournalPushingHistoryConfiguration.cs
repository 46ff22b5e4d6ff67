/*
 * Maps JournalPushingHistory to tbl_JournalPushingHistory. Each row is tied to a
 * JournalPushingDefinition and holds the pushed settings and data, the response, who pushed and
 * when, and a success flag. The default constructor forwards the "dbo" schema.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.ModelConfiguration;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;

    /// <summary></summary>
    public class JournalPushingHistoryConfiguration : EntityTypeConfiguration<JournalPushingHistory>
    {
        /// <summary></summary>
        public JournalPushingHistoryConfiguration()
            : this("dbo")
        {
        }

        /// <summary></summary>
        public JournalPushingHistoryConfiguration(string schema)
        {
            ToTable("tbl_JournalPushingHistory", schema);
            HasKey(x => x.ID);
            // The three text columns are required varchar(max) with no default. A row therefore
            // needs the response as well as the pushed settings and data before it can be saved;
            // an empty string satisfies this, but null does not.
            Property(x => x.PushedSettings).HasColumnName(@"PushedSettings").HasColumnType("varchar(max)").IsRequired().IsUnicode(false);
            Property(x => x.PushedData).HasColumnName(@"PushedData").HasColumnType("varchar(max)").IsRequired().IsUnicode(false);
            Property(x => x.ResponseData).HasColumnName(@"ResponseData").HasColumnType("varchar(max)").IsRequired().IsUnicode(false);

            Property(x => x.ID).HasColumnName(@"ID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // This is the required key to JournalPushingDefinition. With cascade delete off, a
            // definition that has history rows cannot be deleted until those rows are.
            Property(x => x.JournalPushingDefinitionID).HasColumnName(@"JournalPushingDefinitionID").HasColumnType("int").IsRequired();
            Property(x => x.PushedDate).HasColumnName(@"PushedDate").HasColumnType("datetime2").IsRequired();
            Property(x => x.PushedBy).HasColumnName(@"PushedBy").HasColumnType("varchar").IsRequired().IsUnicode(false).HasMaxLength(250);
            Property(x => x.PushedSuccessfully).HasColumnName(@"PushedSuccessfully").HasColumnType("bit").IsRequired().HasDefaultSqlValue("0");

            // Foreign keys
            HasRequired(a => a.JournalPushingDefinition).WithMany(b => b.JournalPushingHistory).HasForeignKey(c => c.JournalPushingDefinitionID).WillCascadeOnDelete(false);
        }
    }
}
