/*
 * Holds one period for display and editing, using attributes to mark which fields are required,
 * read-only or hidden and which columns to show. Each EndDate assignment rewrites Description from
 * the two dates, so StartDate must be set before EndDate. Period inputs live in one list that the
 * constructor creates, and cloning copies the period shallowly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Exceptionless.DateTimeExtensions;

namespace RenveFen.Data.DTO.CarbonX
{
    [DisplayColumns(new string[] {
      nameof(Description),
      nameof(StartDate),
      nameof(EndDate),
      nameof(CalculationStateId),
      nameof(CalculationStateDisplay),
      nameof(CompanyYearId) })]
    public class PeriodDto : DtoBase
    {
        public const string TaskSentForReviewType = "CarbonTaxSentForReview";
        public const string TaskSentForApprovalType = "CarbonTaxSentForApproval";

        public PeriodDto()
        {
            // Inputs has only a getter, so the list is assigned only here; callers add to it
            // rather than replace it.
            Inputs = new List<PeriodInputDto>();
        }

        private string _description;
        private DateTime _endDate;
        private DateTime _startDate;

        [MaxLength(100)]
        [StringLength(100)]
        [Required(AllowEmptyStrings = false)]
        [Display(Name = "Description")]
        [ReadOnly(true)]
        public string Description
        {
            get => _description;
            set => _description = value;
        }

        [Required]
        [ReadOnly(true)]
        [Display(Name = "Start date")]
        public DateTime StartDate
        {
            get => _startDate;
            set => _startDate = value;
        }

        [Required]
        [Display(Name = "End date")]
        public DateTime EndDate
        {
            get => _endDate;
            set
            {
                _endDate = value;
                // This reads StartDate at this moment. For example, StartDate 1 March and EndDate
                // 31 May give "01 Mar - 31 May" in an English culture. A later StartDate change
                // leaves Description stale until EndDate is set again.
                Description = $"{this.StartDate:dd MMM} - {this.EndDate:dd MMM}";
            }
        }

        private int _calculationStateId;
        private string _calculationStateDisplay;
        private int _companyYearId;

        [Browsable(false)]
        [Display(AutoGenerateField = false)]
        public int CalculationStateId
        {
            get => _calculationStateId;
            set => _calculationStateId = value;
        }

        [Display(Name = "Calculation State")]
        [ExcludeFromNewObject]
        [ReadOnly(true)]
        public string CalculationStateDisplay
        {
            get => _calculationStateDisplay;
            set => _calculationStateDisplay = value;
        }

        [Required]
        [Display(AutoGenerateField = false)]
        [Browsable(false)]
        public int CompanyYearId
        {
            get => _companyYearId;
            set => _companyYearId = value;
        }

        [Editable(false)]
        [DisplayColumns(new string[] { nameof(PeriodInputDto.ActivityUnit), nameof(PeriodInputDto.ActivityAmount) })]
        public ICollection<PeriodInputDto> Inputs { get; }

        public override object Clone()
        {
            // MemberwiseClone copies field values only, so the clone shares the same Inputs list,
            // and changes to either period's inputs show in both.
            var other = (PeriodDto)this.MemberwiseClone();

            return other;
        }
    }
}
