/*
 * Maps company journals to tbl_CompanyJournal with a bigint identity key, a required code,
 * description and DR and CR display texts, and several optional text and id columns. The
 * constructor runs after the shared base configuration's constructor and finishes with
 * InitializePartial.
 */
namespace RenveFen.Framework.Model.Configurations
{
    using System.Data.Entity.ModelConfiguration;
    using RenveFen.Framework.Model.Entities;

    public partial class CompanyJournalConfiguration : ModifiedFieldsWithActiveBaseObjectConfiguration<RenveFen.Framework.Model.Entities.CompanyJournal>
    {
        public CompanyJournalConfiguration()
            : this("dbo")
        {
        }
    
        public CompanyJournalConfiguration(string schema)
        {
            ToTable("tbl_CompanyJournal", schema);
            HasKey(x => x.CompanyJournalID);
            // bigint, so the entity's CompanyJournalID must be a long.
            Property(x => x.CompanyJournalID).HasColumnName("CompanyJournalID").HasColumnType("bigint").IsRequired().HasDatabaseGeneratedOption(System.ComponentModel.DataAnnotations.Schema.DatabaseGeneratedOption.Identity);
            Property(x => x.CompanyID).HasColumnName("CompanyID").HasColumnType("int").IsRequired();
            Property(x => x.Code).HasColumnName("Code").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            Property(x => x.Description).HasColumnName("Description").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.DRDisplayText).HasColumnName("DRDisplayText").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.CRDisplayText).HasColumnName("CRDisplayText").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.IsSystem).HasColumnName("IsSystem").HasColumnType("bit").IsRequired();
            Property(x => x.MostRecentIndex).HasColumnName("MostRecentIndex").HasColumnType("int").IsRequired();
            Property(x => x.ReportIncludeCompanyDetail).HasColumnName("ReportIncludeCompanyDetail").HasColumnType("bit").IsRequired();
            Property(x => x.ReportIncludeGroupItemDetail).HasColumnName("ReportIncludeGroupItemDetail").HasColumnType("bit").IsRequired();
            // No relationship is configured for either calculation id here, so in this mapping
            // they are plain nullable columns.
            Property(x => x.CalculationGroupID).HasColumnName("CalculationGroupID").HasColumnType("int").IsOptional();
            Property(x => x.CalculationItemID).HasColumnName("CalculationItemID").HasColumnType("bigint").IsOptional();
            // These optional nvarchar columns have no HasMaxLength, so this mapping sets no limit
            // on their length.
            Property(x => x.SchemaDT).HasColumnName("SchemaDT").HasColumnType("nvarchar").IsOptional();
            Property(x => x.SchemaCT).HasColumnName("SchemaCT").HasColumnType("nvarchar").IsOptional();
            Property(x => x.JournalName).HasColumnName("JournalName").HasColumnType("nvarchar").IsOptional();
            Property(x => x.GroupCode).HasColumnName("GroupCode").HasColumnType("nvarchar").IsOptional();
            Property(x => x.TXB41JournalGroup).HasColumnName("TXB41JournalGroup").HasColumnType("nvarchar").IsOptional();
            // Ignore keeps the entity's Id property out of the table, so LINQ queries cannot
            // filter on it and its value is never saved; CompanyJournalID is the stored key.
            Ignore(x => x.Id);
            HasRequired(a => a.Company).WithMany(b => b.CompanyJournal).HasForeignKey(c => c.CompanyID).WillCascadeOnDelete(false);
            // Only CompanyID is indexed, and not uniquely, so this mapping allows one company to
            // have several journals with the same Code.
            HasIndex(x => x.CompanyID).HasName("IX_tbl_CompanyJournal_CompanyID");
            InitializePartial();
        }

        partial void InitializePartial();
    }
}
