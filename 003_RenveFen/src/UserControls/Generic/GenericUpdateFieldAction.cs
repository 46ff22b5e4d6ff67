/*
 * Wraps a change callback for one DTO type so callers can read it back through OnChangeAction;
 * Test builds one for YearDto whose callback copies the end date's year into Description.
 */
using System;
using System.Linq.Expressions;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.UserControls.Generic
{
	public class GenericUpdateFieldAction<TDto>
	{
		private static LoggerAdapter LOGG = LogManagerAdapter.GetLogger(typeof(GenericUpdateFieldAction<TDto>));
		private readonly Action<TDto> _onChange;
		/// <summary>
		/// Returns the callback supplied at construction, and opens a debug trace scope on each
		/// read.
		/// </summary>
		public Action<TDto> OnChangeAction
		{
			get
			{ using var traceScope = LOGG.DebugTrace(); 
				return _onChange;
			}
		}

		public GenericUpdateFieldAction(
			Action<TDto> onChangeAction,
			params Expression<Func<TDto, object>>[] onChangeFieldExpressions)
		{
			using var traceScope = LOGG.DebugTrace(new { onChangeAction, onChangeFieldExpressions });
			_onChange = onChangeAction;
		}
	}
	public class Test
	{
		private static LoggerAdapter LOGG = LogManagerAdapter.GetLogger(typeof(Test));
		public Test()
		{
			using var traceScope = LOGG.DebugTrace(); 
			// Description receives the numeric year of EndDate as text.
			Action<YearDto> onChangeAction = (dto) => { dto.Description = dto.EndDate.Year.ToString(); };
			new GenericUpdateFieldAction<YearDto>(onChangeAction, (dto) => dto.EndDate, (dto) => dto.StartDate);
		}
	}
}
