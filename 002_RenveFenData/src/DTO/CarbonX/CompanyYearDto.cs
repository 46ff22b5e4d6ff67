using RenveFen.Tracer.Serilog.Adapters;
using System.Collections.Generic;

namespace RenveFen.Data.DTO.CarbonX
{
    /// <summary>
    /// Carries one company's year and the calculation periods that belong to it.
    /// </summary>
    public class CompanyYearDto : DtoBase
    {
        private string _description;
        private int _companyId;
        private int _yearId;
        private ICollection<PeriodDto> _periods;

        public CompanyYearDto()
        {
            // Starts with an empty list so callers can add periods without a null check; the
            // setter can still assign null.
            Periods = new List<PeriodDto>();
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }

        /// <summary>
        /// The identifier the company year was imported under (matched with YearDto.ExternalId).
        /// </summary>
        public string ImportIdentifier { get; set; }

        public int CompanyId
        {
            get
            {
                return _companyId;
            }
            set
            {
                _companyId = value;
            }
        }

        public int YearId
        {
            get
            {
                return _yearId;
            }
            set
            {
                _yearId = value;
            }
        }

        public ICollection<PeriodDto> Periods
        {
            get
            {
                return _periods;
            }
            set
            {
                _periods = value;
            }
        }

        /// <summary>
        ///     Summary:
        ///       Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        ///     A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // A null Description concatenates as empty, giving " Calculation Periods"; a
            // Description of "2021" gives "2021 Calculation Periods".
            return Description + " Calculation Periods";
        }

        /// <summary>
        ///     Summary:
        ///       Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        ///     A new object that is a copy of this instance.
        /// </returns>
        public override object Clone()
        {
            // Shallow copy: the clone shares the same Periods collection, so adding or removing a
            // period on either instance changes both.
            return MemberwiseClone();
       }
   }
}
