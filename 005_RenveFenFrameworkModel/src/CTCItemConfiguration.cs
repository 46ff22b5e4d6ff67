/*
 * Maps the CTCItem entity onto the tbl_CTCItem table for Entity Framework. The constructors set
 * the table and schema, the key, each column's SQL type and nullability, and then the six parent
 * relationships. An instance has to be registered with the model builder before this mapping takes
 * effect, and the column types here must match the existing table.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;

namespace RenveFen.Framework.Model
{
    public class CTCItemConfiguration : EntityTypeConfiguration<CTCItem>
    {
        /// <summary>
        /// The parameterless form puts the table in the "dbo" schema; the other constructor lets
        /// callers name a different schema.
        /// </summary>
        public CTCItemConfiguration() : this("dbo")
        {
        }

        public CTCItemConfiguration(string schema)
        {
            ToTable("tbl_CTCItem", schema);
            HasKey(x => x.CTCItemID);

            // Identity means the database assigns the key on insert, so a new item's CTCItemID
            // stays 0 until it is saved.
            Property(x => x.CTCItemID).HasColumnName("CTCItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.CalcHeaderID).HasColumnName("CalcHeaderID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsRequired();
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
            Property(x => x.CompanyIncomeCategoryID).HasColumnName("CompanyIncomeCategoryID").HasColumnType("int").IsOptional();
            // Precision 28 with scale 9 leaves 19 digits before the decimal point;
            // FCCalculationValue uses the same shape.
            Property(x => x.CalculationValue).HasColumnName("CalculationValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.FCCalculationValue).HasColumnName("FCCalculationValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasOptional(a => a.CalculationItem).WithMany(b => b.CTCItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false); // FK_CTCItem_CalculationItem
            // Like the CalculationItem relation above, this one is optional and pairs with a
            // nullable key, so a null CompanyIncomeCategoryID means the item has no such parent.
            // Cascade delete is off on every relation here, so removing a parent does not remove
            // its items.
            HasOptional(a => a.CompanyIncomeCategory).WithMany(b => b.CTCItem).HasForeignKey(c => c.CompanyIncomeCategoryID).WillCascadeOnDelete(false); // FK_CTCItem_CompanyIncomeCategory
            HasRequired(a => a.CalcHeader).WithMany(b => b.CTCItem).HasForeignKey(c => c.CalcHeaderID).WillCascadeOnDelete(false); // FK_CTCItem_CalcHeader
            HasRequired(a => a.CalculationGroup).WithMany(b => b.CTCItem).HasForeignKey(c => c.CalculationGroupID).WillCascadeOnDelete(false); // FK_CTCItem_CalculationGroup
            // User is the parent twice, so each relation names its own collection on User; that
            // keeps CreatedByUserID and ModifiedByUserID apart.
            HasRequired(a => a.CreatedByUser).WithMany(b => b.CTCItem_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false); // FK_CTCItem_User
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.CTCItem_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false); // FK_CTCItem_User1
        }
    }
}
