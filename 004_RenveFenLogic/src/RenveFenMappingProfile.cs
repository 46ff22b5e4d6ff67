/*
 * Registers AutoMapper mappings between the framework Company entity and the data-layer Company
 * when the profile is constructed. Each method opens a trace span only when tracing is enabled and
 * disposes it on exit; on failure it first records the exception on the span, then rethrows.
 */
using RenveFen.Data.Grid;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Utilities;

namespace RenveFen.Logic;

using AutoMapper;
using System;
using RenveFen.Data;
using RenveFen.Framework.Model.Entities;
using RenveFen.Logic;
using RenveFen.Utilities.Exceptions;
using RenveFen.Framework;

public class RenveFenMappingProfile : Profile
{
	private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(RenveFenMappingProfile));
	
	public RenveFenMappingProfile()
	{
		using var span = log.IsTraceEnabled() ? log.EnterWithTag("traceLevel", "3") : null;
		try
		{
			CreateCoreMappings();
		}
		catch (Exception ex)
		{
			span?.TraceLeave(ex);
			throw;
		}
	}

	void CreateCoreMappings()
	{
		using var span = log.IsTraceEnabled() ? log.EnterWithTag("traceLevel", "2") : null;
		try
		{
			// CarbonXDataProviderRegistered is true only when the entity's carbonx_DataProvider is
			// non-null, and ReverseMap also registers the data-to-entity direction.
			CreateMap<RenveFen.Framework.Model.Entities.Company, RenveFen.Data.Company>()
				.ForMember(x => x.CarbonXDataProviderRegistered,
					expression => expression.MapFrom(company => company.carbonx_DataProvider != null))
				.ReverseMap();
		}
		catch (Exception ex)
		{
			span?.TraceLeave(ex);
			throw;
		}
	}
}
