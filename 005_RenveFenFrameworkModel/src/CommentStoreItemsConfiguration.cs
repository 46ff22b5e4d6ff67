/*
 * Maps the CommentStoreItems entity onto the tbl_CommentStoreItems table with Entity Framework's
 * fluent API, fixing each property's column name, SQL type, nullability and size. All the work
 * happens in the constructor. The mapping takes effect only once an instance is handed to the
 * model builder. This class checks nothing at run time.
 */
namespace RenveFen.Framework.Model
{
    using System.Data.Entity.ModelConfiguration;
    using System.ComponentModel.DataAnnotations.Schema;



    public class CommentStoreItemsConfiguration : EntityTypeConfiguration<CommentStoreItems>
    {
        /// <summary>
        /// Delegates to the schema overload with "dbo", so the parameterless form maps to
        /// dbo.tbl_CommentStoreItems.
        /// </summary>
        public CommentStoreItemsConfiguration()
            : this("dbo")
        {
        }

        public CommentStoreItemsConfiguration(string schema)
        {
            // The table name is fixed and only the schema varies; for example, schema "x" gives
            // x.tbl_CommentStoreItems.
            this.ToTable("tbl_CommentStoreItems", schema);
            // ID alone is the primary key, so two rows may share every other value, including the
            // same TaxPeriodID and item.
            this.HasKey(x => x.ID);

            // Identity means the database assigns ID on insert. A value set on a new entity is not
            // written, and Entity Framework reads the generated value back after SaveChanges.
            this.Property(x => x.ID).HasColumnName(@"ID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            // IsRequired maps to a NOT NULL column, and each IsOptional property below maps to a
            // nullable column.
            this.Property(x => x.TaxPeriodID).HasColumnName(@"TaxPeriodID").HasColumnType("int").IsRequired();
            // nvarchar combined with HasMaxLength(255) yields an nvarchar(255) column.
            this.Property(x => x.CalculationType).HasColumnName(@"CalculationType").HasColumnType("nvarchar").IsOptional().HasMaxLength(255);
            this.Property(x => x.CalculationGroupID).HasColumnName(@"CalculationGroupID").HasColumnType("int").IsOptional();
            this.Property(x => x.CalculationItemID).HasColumnName(@"CalculationItemID").HasColumnType("bigint").IsOptional();
            // nvarchar(max) puts no length cap on the comment text.
            this.Property(x => x.Comment).HasColumnName(@"Comment").HasColumnType("nvarchar(max)").IsOptional();
            this.Property(x => x.CreatedByUserID).HasColumnName(@"CreatedByUserID").HasColumnType("int").IsRequired();
            this.Property(x => x.DateCreated).HasColumnName(@"DateCreated").HasColumnType("datetime").IsRequired();
            // IsUnicode(false) keeps these columns as varchar, so characters outside the column's
            // code page may not round-trip.
            this.Property(x => x.CommentType).HasColumnName(@"CommentType").HasColumnType("varchar").IsRequired().IsUnicode(false).HasMaxLength(100);
            this.Property(x => x.CalculationTypeName).HasColumnName(@"CalculationTypeName").HasColumnType("varchar").IsOptional().IsUnicode(false).HasMaxLength(100);
            this.Property(x => x.GroupName).HasColumnName(@"GroupName").HasColumnType("varchar").IsOptional().IsUnicode(false).HasMaxLength(255);
            this.Property(x => x.ItemName).HasColumnName(@"ItemName").HasColumnType("varchar").IsOptional().IsUnicode(false).HasMaxLength(255);
            this.Property(x => x.CalculationState).HasColumnName(@"CalculationState").HasColumnType("nvarchar").IsOptional().HasMaxLength(50);
            this.Property(x => x.SourceType).HasColumnName(@"SourceType").HasColumnType("nvarchar").IsOptional().HasMaxLength(50);
            this.Property(x => x.MetaAddress).HasColumnName(@"MetaAddress").HasColumnType("nvarchar").IsOptional().HasMaxLength(250);
            this.Property(x => x.WorkflowLog).HasColumnName(@"WorkflowLog").HasColumnType("nvarchar(max)").IsOptional();
            this.Property(x => x.CalculationColID).HasColumnName(@"CalculationColID").HasColumnType("int").IsOptional();
            this.Property(x => x.ColumnName).HasColumnName(@"ColumnName").HasColumnType("varchar").IsOptional().IsUnicode(false).HasMaxLength(100);
            this.Property(x => x.UserName).HasColumnName(@"UserName").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);
            // Precision 30 with scale 15 leaves 15 digits before the point and 15 after; for
            // example, 123.4567 is stored as 123.456700000000000.
            this.Property(x => x.ItemValue).HasColumnName(@"ItemValue").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
            // An optional bit column, so the property can hold true, false or null.
            this.Property(x => x.RollForward).HasColumnName(@"RollForward").HasColumnType("bit").IsOptional();
            this.Property(x => x.ColumnGroupName).HasColumnName(@"ColumnGroupName").HasColumnType("varchar").IsOptional().IsUnicode(false).HasMaxLength(200);
            this.Property(x => x.ItemID).HasColumnName(@"ItemID").HasColumnType("bigint").IsOptional();
            this.Property(x => x.AddressSection).HasColumnName(@"AddressSection").HasColumnType("varchar").IsOptional().IsUnicode(false).HasMaxLength(100);
            this.Property(x => x.ColumnGroupKey).HasColumnName(@"ColumnGroupKey").HasColumnType("nvarchar").IsOptional().HasMaxLength(50);
            this.Property(x => x.ColumnKey).HasColumnName(@"ColumnKey").HasColumnType("nvarchar").IsOptional().HasMaxLength(50);
        }
    }

}
