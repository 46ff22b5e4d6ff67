using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

using RenveFen.Data.Model;
using RenveFen.Utilities;
using RenveFen.Data;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// Defines a EntityTypeConfiguration for the Entity model JournalPushingDefinition.
    /// </summary>
    public class JournalPushingDefinitionConfiguration : EntityTypeConfiguration<JournalPushingDefinition>
    {
        /// <summary>
        /// Initializes a new instance of the JournalPushingDefinitionConfiguration class.
        /// </summary>
        public JournalPushingDefinitionConfiguration()
            : this("dbo")
        {
        }

        /// <summary>
        /// Initializes a new instance of the JournalPushingDefinitionConfiguration class with the default schema.
        /// </summary>
        /// <param name="schema">The schema of the database</param>
        public JournalPushingDefinitionConfiguration(string schema)
        {
        	//Mapping
            ToTable("tbl_JournalPushingDefinition", schema);
            // The key is the identity alone; the mapping does not limit a tax period to one
            // definition.
            HasKey(x => x.ID);
            Property(x => x.ID).HasColumnName("ID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.TaxPeriodID).HasColumnName("TaxPeriodID").HasColumnType("int").IsRequired();
            // Stored as datetime2, unlike the datetime columns of the worksheet tables, so a
            // DateTime.MinValue left unset still saves and full precision survives.
            Property(x => x.LastEditDate).HasColumnName("LastEditDate").HasColumnType("datetime2").IsRequired();
            // Non-Unicode varchar of at most 250 characters, so characters outside the database
            // code page may not survive. Required with empty strings allowed means null is
            // rejected but an empty name is accepted.
            Property(x => x.LastEditBy).HasColumnName("LastEditBy").HasColumnType("varchar").IsRequired().IsUnicode(false).HasMaxLength(250);
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();
            // Same rule as LastEditBy, with a limit of 500 characters; an empty template type
            // passes validation.
            Property(x => x.TemplateType).HasColumnName("TemplateType").HasColumnType("varchar").IsRequired().IsUnicode(false).HasMaxLength(500);
            // Mapped as varchar(max) with no length limit, so any size of serialized settings
            // fits; null is rejected while an empty string is allowed.
            Property(x => x.Settings).HasColumnName("Settings").HasColumnType("varchar(max)").IsRequired().IsUnicode(false);

            // Relationship
            this.HasRequired(a => a.TaxPeriod)
                .WithMany(b => b.JournalPushingDefinition)
                .HasForeignKey(c => c.TaxPeriodID)
                .WillCascadeOnDelete(false);
        }
    }
}
