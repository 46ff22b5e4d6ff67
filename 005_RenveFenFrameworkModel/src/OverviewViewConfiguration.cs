using System.Data.Entity.ModelConfiguration;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration.Configuration;
using System.CodeDom.Compiler;

namespace RenveFen.Framework.Model
{
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.37.4.0")]
    public class OverviewViewConfiguration : EntityTypeConfiguration<OverviewView>
    {
        public OverviewViewConfiguration()
            : this("dbo")
        {
        }
 
        public OverviewViewConfiguration(string schema)
        {
            ToTable("vw_Overview", schema);
            HasKey(x => x.ROWID);

            Property(x => x.ROWID).HasColumnName("ROWID").HasColumnType("uniqueidentifier").IsRequired().HasDatabaseGeneratedOption(DatabaseGeneratedOption.None);
            Property(x => x.GroupName).HasColumnName("GroupName").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.CompanyName).HasColumnName("CompanyName").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.TaxYear).HasColumnName("TaxYear").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.TaxYearStartDate).HasColumnName("TaxYearStartDate").HasColumnType("datetime").IsRequired();
            Property(x => x.TaxYearEndDate).HasColumnName("TaxYearEndDate").HasColumnType("datetime").IsRequired();
            Property(x => x.TaxPeriod).HasColumnName("TaxPeriod").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.TaxPeriodStartDate).HasColumnName("TaxPeriodStartDate").HasColumnType("datetime").IsRequired();
            Property(x => x.TaxPeriodEndDate).HasColumnName("TaxPeriodEndDate").HasColumnType("datetime").IsRequired();
            Property(x => x.CalculationHeaderId).HasColumnName("CalculationHeaderId").HasColumnType("int").IsRequired();
            Property(x => x.CalculationTypeCode).HasColumnName("CalculationTypeCode").HasColumnType("nvarchar").IsRequired().HasMaxLength(50);
            Property(x => x.CalculationTypeDescription).HasColumnName("CalculationTypeDescription").HasColumnType("nvarchar").IsRequired().HasMaxLength(300);
            Property(x => x.CalculationStateName).HasColumnName("CalculationStateName").HasColumnType("nvarchar").IsRequired().HasMaxLength(100);
            Property(x => x.UserID).HasColumnName("UserID").HasColumnType("int").IsRequired();
        }
    }
}
