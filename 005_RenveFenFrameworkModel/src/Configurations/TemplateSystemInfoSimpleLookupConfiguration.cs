/*
 * Maps TemplateSystemInfoSimpleLookup onto tbl_TemplateSystemInfoSimpleLookup, in dbo by default.
 * Like the other lookup configurations it derives directly from EntityTypeConfiguration, and every
 * column except the identity key is nullable. There are no relations or indexes, so nothing here
 * enforces uniqueness of group code, screen code or row sequence.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using RenveFen.Framework.Model.Entities;
    using RenveFen.Framework.Model.Infrastructure;
    
    public class TemplateSystemInfoSimpleLookupConfiguration : global::System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<TemplateSystemInfoSimpleLookup>
    {
        public TemplateSystemInfoSimpleLookupConfiguration()
            : this("dbo")
        {
        }
    
        public TemplateSystemInfoSimpleLookupConfiguration(string schema)
        {
            ToTable("tbl_TemplateSystemInfoSimpleLookup", schema);
            HasKey(x => x.ID);
            Property(x => x.ID).HasColumnName(@"ID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(global::System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.GroupCode).HasColumnName(@"GroupCode").HasColumnType("nvarchar").IsOptional().HasMaxLength(200);
            Property(x => x.Text).HasColumnName(@"Text").HasColumnType("nvarchar(max)").IsOptional();
            // RowSequence is stored as text, so ordering by it in SQL compares strings: "10" sorts
            // before "9" unless the values are padded.
            Property(x => x.RowSequence).HasColumnName(@"RowSequence").HasColumnType("nvarchar").IsOptional().HasMaxLength(25);
            // Declared as nvarchar(max) here, while the comment lookup's ColumnKey is an int.
            Property(x => x.ColumnKey).HasColumnName(@"ColumnKey").HasColumnType("nvarchar(max)").IsOptional();
            Property(x => x.MetaData).HasColumnName(@"MetaData").HasColumnType("nvarchar(max)").IsOptional();
            Property(x => x.Flags).HasColumnName(@"Flags").HasColumnType("int").IsOptional();
            Property(x => x.ScreenCode).HasColumnName(@"ScreenCode").HasColumnType("nvarchar").IsOptional().HasMaxLength(30);
            // The only non-Unicode column in these lookups: IsUnicode(false) matches the varchar
            // type, so stored characters are limited to the column collation's code page.
            Property(x => x.ColumnGroupKey).HasColumnName(@"ColumnGroupKey").HasColumnType("varchar").IsOptional().IsUnicode(false).HasMaxLength(25);
        }
    }

}
