#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;
using UnitsNet;

namespace RenveFen.Logic.CarbonX.Units;

/// <summary>
///   This class picks up from where <see cref="UnitsNet.Quantity.Infos"/> left off.
///   While the quantity infos provide a list of the known units for each quantity type,
///   they do not cover quantities that are not part of the library.
///   This is the case for quantities like Scale for example where the only unit used is 'Percent'.
///   Hence this registry class which allows you to register external QuantityInfo objects so that those too can be used
///   similarly.
/// </summary>
public static class ExtraUnitRegistry
{
	#region 𝓕𝓲𝓮𝓵𝓭𝓼
	private static readonly ICollection<QuantityInfo> _infos = new List<QuantityInfo>();
	#endregion 𝓕𝓲𝓮𝓵𝓭𝓼

	private static LoggerAdapter _logger = LogManagerAdapter.GetLogger(typeof(ExtraUnitRegistry));

	#region 𝓜𝓮𝓽𝓱𝓸𝓭𝓼
	public static void RegisterUnit<TEnum>(Func<QuantityInfo<TEnum>> unitInfoFunc)
		where TEnum : Enum
	{
		using var traceIf = _logger.TraceIf();
		if (traceIf.IsTraceEnabled())
		{
			traceIf.Enter(unitInfoFunc);
		}

		try
		{
			// The factory runs on every call and nothing checks for duplicates, so registering
			// twice lists the quantity twice in Infos.
			_infos.Add(unitInfoFunc());
		}
		catch (Exception exception)
		{
			traceIf.SetException(exception);
			throw;
		}
	}

	#endregion 𝓜𝓮𝓽𝓱𝓸𝓭𝓼

	#region 𝓟𝓻𝓸𝓹𝓮𝓻𝓽𝓲𝓮𝓼
	public static IEnumerable<QuantityInfo> Infos
	{
		get
		{
			using var traceIf = _logger.TraceIf(3);
			if (traceIf.IsTraceEnabled())
			{
				traceIf.Enter();
			}

			IEnumerable<QuantityInfo> returnValue;
			try
			{
				// OrderBy is deferred: the list is read when the caller enumerates, after Leave
				// has traced the result, so exceptions then bypass SetException and a concurrent
				// RegisterUnit can break the enumeration.
				returnValue = _infos.OrderBy(x => x.Name);
			}
			catch (Exception exception)
			{
				traceIf.SetException(exception);
				throw;
			}

			traceIf.Leave(returnValue);
			return returnValue;
		}
	}

	public static IEnumerable<QuantityInfo> AllInfos
	{
		get
		{
			using var traceIf = _logger.TraceIf(3);
			if (traceIf.IsTraceEnabled())
			{
				traceIf.Enter();
			}

			IEnumerable<QuantityInfo> returnValue;
			try
			{
				// Union drops duplicates by QuantityInfo's equality, which the shown code does not
				// override, so only the same instance registered twice collapses into one entry.
				returnValue = _infos.Union(Quantity.Infos).OrderBy(x => x.Name);
			}
			catch (Exception exception)
			{
				traceIf.SetException(exception);
				throw;
			}

			traceIf.Leave(returnValue);
			return returnValue;
		}
	}
	#endregion 𝓟𝓻𝓸𝓹𝓮𝓻𝓽𝓲𝓮𝓼

	#region 𝓢𝓽𝓪𝓽𝓲𝓬 𝓜𝓮𝓽𝓱𝓸𝓭𝓼
	public static bool Contains(Enum unit)
	{
		using var traceIf = _logger.TraceIf();
		if (traceIf.IsTraceEnabled())
		{
			traceIf.Enter(unit);
		}

		bool returnValue;
		try
		{
			// A match is by enum type only, not by value, so any member of a registered unit enum
			// returns true; a null unit throws here.
			returnValue = _infos.SelectMany(x => x.UnitInfos).Any(x => x.Value.GetType() == unit.GetType());
		}
		catch (Exception exception)
		{
			traceIf.SetException(exception);
			throw;
		}

		traceIf.Leave(returnValue);
		return returnValue;
	}
	#endregion 𝓢𝓽𝓪𝓽𝓲𝓬 𝓜𝓮𝓽𝓱𝓸𝓭𝓼
}
