/*
 * Maps the CommentStoreItems entity onto tbl_CommentStoreItems with Entity Framework 6 fluent
 * configuration, fixing each property's column name, SQL type, nullability and length. All of the
 * work happens in the constructor and nothing is kept afterwards. No relationships are declared
 * here, so TaxPeriodID and the other ID columns are plain scalar columns in this mapping.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using RenveFen.Framework.Model.Entities;

namespace RenveFen.Framework.Model.Configurations
{
    public class CommentStoreItemsConfiguration : EntityTypeConfiguration<CommentStoreItems>
    {
        /// <summary>
        /// Chains to the schema constructor with "dbo", so a caller that passes no schema gets
        /// dbo.tbl_CommentStoreItems.
        /// </summary>
        public CommentStoreItemsConfiguration() : this("dbo")
        {
        }

        public CommentStoreItemsConfiguration(string schema)
        {
            this.ToTable("tbl_CommentStoreItems", schema);

            this.HasKey(x => x.ID);

            // Identity means SQL Server assigns the ID on insert; EF sends no value for it and
            // reads the generated one back after SaveChanges.
            this.Property(x => x.ID).HasColumnName("ID").HasColumnType("int").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            this.Property(x => x.TaxPeriodID).HasColumnName("TaxPeriodID").HasColumnType("int").IsRequired();
            // The nvarchar type plus HasMaxLength(255) gives nvarchar(255); IsOptional makes the
            // column nullable.
            this.Property(x => x.CalculationType).HasColumnName("CalculationType").HasColumnType("nvarchar").IsOptional().HasMaxLength(255);
            this.Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsOptional();
            this.Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
            // nvarchar(max) removes the length limit, so Comment, like WorkflowLog below, can hold
            // text of any length.
            this.Property(x => x.Comment).HasColumnName("Comment").HasColumnType("nvarchar(max)").IsOptional();
            this.Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            this.Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            // CommentType is the only required text column here; varchar with IsUnicode(false)
            // stores code-page text, so characters outside the column's code page are not
            // preserved.
            this.Property(x => x.CommentType).HasColumnName("CommentType").HasColumnType("varchar").IsRequired().IsUnicode(false).HasMaxLength(100);
            this.Property(x => x.CalculationTypeName).HasColumnName("CalculationTypeName").HasColumnType("varchar").IsOptional().IsUnicode(false).HasMaxLength(100);
            this.Property(x => x.GroupName).HasColumnName("GroupName").HasColumnType("varchar").IsOptional().IsUnicode(false).HasMaxLength(255);
            this.Property(x => x.ItemName).HasColumnName("ItemName").HasColumnType("varchar").IsOptional().IsUnicode(false).HasMaxLength(255);
            this.Property(x => x.CalculationState).HasColumnName("CalculationState").HasColumnType("nvarchar").IsOptional().HasMaxLength(50);
            this.Property(x => x.SourceType).HasColumnName("SourceType").HasColumnType("nvarchar").IsOptional().HasMaxLength(50);
            this.Property(x => x.MetaAddress).HasColumnName("MetaAddress").HasColumnType("nvarchar").IsOptional().HasMaxLength(250);
            this.Property(x => x.WorkflowLog).HasColumnName("WorkflowLog").HasColumnType("nvarchar(max)").IsOptional();
            this.Property(x => x.CalculationColID).HasColumnName("CalculationColID").HasColumnType("int").IsOptional();
            this.Property(x => x.ColumnName).HasColumnName("ColumnName").HasColumnType("varchar").IsOptional().IsUnicode(false).HasMaxLength(100);
            this.Property(x => x.UserName).HasColumnName("UserName").HasColumnType("nvarchar").IsOptional().HasMaxLength(100);
            // decimal(30,15) keeps 15 digits after the point and 15 before it, so values must stay
            // below 10^15 and any digits past the fifteenth decimal place are not kept.
            this.Property(x => x.ItemValue).HasColumnName("ItemValue").HasColumnType("decimal").IsOptional().HasPrecision(30, 15);
            // bit maps to bool; being optional, the column also allows null.
            this.Property(x => x.RollForward).HasColumnName("RollForward").HasColumnType("bit").IsOptional();
            this.Property(x => x.ColumnGroupName).HasColumnName("ColumnGroupName").HasColumnType("varchar").IsOptional().IsUnicode(false).HasMaxLength(200);
            this.Property(x => x.ItemID).HasColumnName("ItemID").HasColumnType("bigint").IsOptional();
            this.Property(x => x.AddressSection).HasColumnName("AddressSection").HasColumnType("varchar").IsOptional().IsUnicode(false).HasMaxLength(100);
            this.Property(x => x.ColumnGroupKey).HasColumnName("ColumnGroupKey").HasColumnType("nvarchar").IsOptional().HasMaxLength(50);
            this.Property(x => x.ColumnKey).HasColumnName("ColumnKey").HasColumnType("nvarchar").IsOptional().HasMaxLength(50);
        }
    }
}
