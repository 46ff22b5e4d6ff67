using System.CodeDom.Compiler;
using System;
using System.Diagnostics;
using RenveFen.Data.DTO;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Framework.Model
{
    [GeneratedCode("EF.Reverse.POCO.Generator", "2.37.4.0")]
    public class OverviewView
    {
        static RenveFen.Tracer.Serilog.Adapters.LoggerAdapter logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(OverviewView));

        public Guid ROWID { get; set; }
        public string GroupName { get; set; }
        public string CompanyName { get; set; }
        public string TaxYear { get; set; }
        public DateTime TaxYearStartDate { get; set; }
        public DateTime TaxYearEndDate { get; set; }
        public string TaxPeriod { get; set; }
        public DateTime TaxPeriodStartDate { get; set; }
        public DateTime TaxPeriodEndDate { get; set; }
        public int CalculationHeaderId { get; set; }
        public string CalculationTypeCode { get; set; }
        public string CalculationTypeDescription { get; set; }
        public string CalculationStateName { get; set; }
        public int UserID { get; set; }

        public OverviewView()
        {
            InitializePartial();
        }

        private void InitializePartial()
        {
            var traceOptions = new[] { Tuple.Create("traceLevel", "2") };
            string[] noNames = null;
            object[] noValues = null;
            long startTime = 0;
            if (logger.ShouldTrace("InitializePartial()", traceOptions, noNames, noValues))
            {
                logger.TraceEnter("InitializePartial()", traceOptions, noNames, noValues);
                startTime = Stopwatch.GetTimestamp();
            }
            try
            {
            }
            catch (Exception exception)
            {
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (logger.ShouldTrace("InitializePartial()", traceOptions, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave("InitializePartial()", traceOptions, startTime, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            if (logger.ShouldTrace("InitializePartial()", traceOptions, noNames, noValues))
            {
                logger.TraceLeave("InitializePartial()", traceOptions, startTime, Stopwatch.GetTimestamp(), noNames, noValues);
            }
        }
	
		public OverviewDataDto ToDto()
		{
            var traceOptions = new[] { Tuple.Create("traceLevel", "1") };
            string[] noNames = null;
            object[] noValues = null;
            long startTime = 0;
            if (logger.ShouldTrace("ToDto()", traceOptions, noNames, noValues))
            {
                logger.TraceEnter("ToDto()", traceOptions, noNames, noValues);
                startTime = Stopwatch.GetTimestamp();
            }
            OverviewDataDto result;
            try
            {
	            result = new OverviewDataDto()
	            {
		            CalculationHeaderId = CalculationHeaderId,
		            CalculationStateName = CalculationStateName,
		            CalculationTypeCode = CalculationTypeCode,
		            CalculationTypeDescription = CalculationTypeDescription,
		            CompanyName = CompanyName,
		            GroupName = GroupName,
		            ROWID = ROWID,
		            TaxPeriod = TaxPeriod,
		            TaxPeriodEndDate = TaxPeriodEndDate,
		            TaxPeriodStartDate = TaxPeriodStartDate,
		            TaxYear = TaxYear,
		            TaxYearStartDate = TaxYearStartDate,
		            TaxYearEndDate = TaxYearEndDate,
		            UserID = UserID
	            };
            }
            catch (Exception exception)
            {
                var exceptionNames = new string[] { "$exception" };
                var exceptionValues = new object[] { exception };
                if (logger.ShouldTrace("ToDto()", traceOptions, exceptionNames, exceptionValues))
                {
                    logger.TraceLeave("ToDto()", traceOptions, startTime, Stopwatch.GetTimestamp(), exceptionNames, exceptionValues);
                }
                throw;
            }
            var resultNames = new string[] { null };
            var resultValues = new object[] { result };
            if (logger.ShouldTrace("ToDto()", traceOptions, resultNames, resultValues))
            {
                logger.TraceLeave("ToDto()", traceOptions, startTime, Stopwatch.GetTimestamp(), resultNames, resultValues);
            }
            return result;
	    }
    }
}
