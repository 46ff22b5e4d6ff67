/*
 * Maps the journal item entity onto table tbl_TRJournalItem through Entity Framework fluent
 * configuration, with all of the work done in the constructors. The parameterless constructor
 * passes "dbo" to the schema constructor. That constructor then sets the table, the identity key,
 * each column's SQL type, nullability and decimal precision, and finally the five relationships.
 * All relationships have cascade delete turned off, so parent rows are not removed along with
 * their journal items.
 */
using RenveFen.Framework.Model;
using System.ComponentModel.DataAnnotations.Schema;

namespace RenveFen.Framework.Model
{
    /// <summary>
    /// Each instance configures one mapping; the entity type gets the mapping when an instance is
    /// registered with the model.
    /// </summary>
    public class TRJournalItemConfiguration : System.Data.Entity.ModelConfiguration.EntityTypeConfiguration<TRJournalItem>
    {
        public TRJournalItemConfiguration()
            : this("dbo")
        {
        }

        public TRJournalItemConfiguration(string schema)
        {
            ToTable("tbl_TRJournalItem", schema);
            // The key is a bigint identity, so the database assigns the value on insert and Entity
            // Framework reads it back into TRJournalItemID; any value set before saving is not
            // written.
            HasKey(x => x.TRJournalItemID).Property(x => x.TRJournalItemID).HasColumnName("TRJournalItemID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(x => x.TRYearID).HasColumnName("TRYearID").HasColumnType("int").IsRequired();
            Property(x => x.IsForeignCurrency).HasColumnName("IsForeignCurrency").HasColumnType("bit").IsRequired();
            Property(x => x.CompanyJournalID).HasColumnName("CompanyJournalID").HasColumnType("bigint").IsRequired();
            // This is the only nullable foreign key column, which matches the optional
            // CalculationItem relationship configured below.
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
            // With precision (28, 9) each amount keeps 9 digits after the point and up to 19
            // before it, so 1234.5 is stored as 1234.500000000; the seven amount columns that
            // follow use the same scale.
            Property(x => x.YearToDateDRValue).HasColumnName("YearToDateDRValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.YearToDateCRValue).HasColumnName("YearToDateCRValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.DRValue).HasColumnName("DRValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.CRValue).HasColumnName("CRValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            // The FC columns repeat the four DR/CR amounts above with identical type, precision
            // and required setting.
            Property(x => x.FCYearToDateDRValue).HasColumnName("FCYearToDateDRValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.FCYearToDateCRValue).HasColumnName("FCYearToDateCRValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.FCDRValue).HasColumnName("FCDRValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.FCCRValue).HasColumnName("FCCRValue").HasColumnType("decimal").IsRequired().HasPrecision(28, 9);
            Property(x => x.CreatedByUserID).HasColumnName("CreatedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateCreated).HasColumnName("DateCreated").HasColumnType("datetime").IsRequired();
            Property(x => x.ModifiedByUserID).HasColumnName("ModifiedByUserID").HasColumnType("int").IsRequired();
            Property(x => x.DateModified).HasColumnName("DateModified").HasColumnType("datetime").IsRequired();
            Property(x => x.Active).HasColumnName("Active").HasColumnType("bit").IsRequired();

            // Foreign keys
            HasOptional(a => a.CalculationItem).WithMany(b => b.TRJournalItem).HasForeignKey(c => c.CalculationItemID).WillCascadeOnDelete(false);  // FK_tbl_TRJournalItem_tbl_CalculationItem
            // Because cascade is off and the key is required, a company journal that still has
            // journal items cannot be deleted until those items are removed or moved.
            HasRequired(a => a.CompanyJournal).WithMany(b => b.TRJournalItem).HasForeignKey(c => c.CompanyJournalID).WillCascadeOnDelete(false);  // FK_tbl_TRJournalItem_tbl_CompanyJournal
            // The user is linked twice, so each link names its own collection on User; this keeps
            // the created-by and modified-by relationships separate.
            HasRequired(a => a.CreatedByUser).WithMany(b => b.TRJournalItem_CreatedByUserID).HasForeignKey(c => c.CreatedByUserID).WillCascadeOnDelete(false);  // FK_tbl_TRJournalItem_tbl_User_Created
            HasRequired(a => a.ModifiedByUser).WithMany(b => b.TRJournalItem_ModifiedByUserID).HasForeignKey(c => c.ModifiedByUserID).WillCascadeOnDelete(false);  // FK_tbl_TRJournalItem_tbl_User_Modified
            HasRequired(a => a.TRYear).WithMany(b => b.TRJournalItem).HasForeignKey(c => c.TRYearID).WillCascadeOnDelete(false);  // FK_tbl_TRJournalItem_tbl_TRYear
        }
    }
}
