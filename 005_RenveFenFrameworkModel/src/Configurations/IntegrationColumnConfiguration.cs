/*
 * Maps the IntegrationColumn entity to the tbl_IntegrationColumn table for Entity Framework 6,
 * setting each column's SQL type, length and nullability and two foreign keys. The parameterless
 * constructor passes "dbo" to the schema constructor, and that constructor does all the mapping.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.ModelConfiguration;
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;

    /// <summary></summary>
    public class IntegrationColumnConfiguration : EntityTypeConfiguration<IntegrationColumn>
    {
        /// <summary></summary>
        public IntegrationColumnConfiguration()
            : this("dbo")
        {
        }

        /// <summary></summary>
        public IntegrationColumnConfiguration(string schema)
        {
            ToTable("tbl_IntegrationColumn", schema);
            HasKey(x => x.ID);

            // The database assigns ID as an identity value on insert and EF reads it back, so a
            // value set on a new entity is not written.
            Property(x => x.ID).HasColumnName(@"ID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.UniqueID).HasColumnName(@"UniqueID").HasColumnType("uniqueidentifier").IsRequired();
            Property(x => x.IntegrationDefinitionID).HasColumnName(@"IntegrationDefinitionID").HasColumnType("int").IsRequired();
            // IsUnicode(false) keeps these varchar columns non-Unicode, and the limits are 100
            // characters for Name and 50 for Type.
            Property(x => x.Name).HasColumnName(@"Name").HasColumnType("varchar").IsRequired().IsUnicode(false).HasMaxLength(100);
            Property(x => x.Type).HasColumnName(@"Type").HasColumnType("varchar").IsRequired().IsUnicode(false).HasMaxLength(50);
            Property(x => x.TagValues).HasColumnName(@"TagValues").HasColumnType("varchar(max)").IsOptional().IsUnicode(false);
            Property(x => x.SourceColumnID).HasColumnName(@"SourceColumnID").HasColumnType("int").IsOptional();
            Property(x => x.Sequence).HasColumnName(@"Sequence").HasColumnType("int").IsRequired().HasDefaultSqlValue("0");
            Property(x => x.Active).HasColumnName(@"Active").HasColumnType("bit").IsRequired().HasDefaultSqlValue("1");
            Property(x => x.Settings).HasColumnName(@"Settings").HasColumnType("varchar(max)").IsRequired().IsUnicode(false).HasEmptyStringDefaultSqlValue();
            Property(x => x.IsPartOfUniqueKey).HasColumnName(@"IsPartOfUniqueKey").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasOptional(a => a.IntegrationColumn_SourceColumnID).WithMany(b => b.IntegrationColumn1).HasForeignKey(c => c.SourceColumnID).WillCascadeOnDelete(false);
            // Every column needs a definition. The optional mapping above lets a column point at
            // another row of the same table through SourceColumnID. Cascade delete is off for both
            // keys, so a definition or source column that is still referenced cannot be deleted
            // until the rows pointing at it are removed or repointed.
            HasRequired(a => a.IntegrationDefinition_IntegrationDefinitionID).WithMany(b => b.IntegrationColumn_IntegrationDefinitionID).HasForeignKey(c => c.IntegrationDefinitionID).WillCascadeOnDelete(false);
        }
    }
}
