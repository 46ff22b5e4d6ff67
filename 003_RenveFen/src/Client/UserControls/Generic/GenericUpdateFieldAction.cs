/*
 * Wraps an action to apply to a DTO of type TDto and exposes it through OnChangeAction. Callers
 * can run it when one of the named fields changes.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Serilog.Events;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Framework;
using RenveFen.Tracer.Serilog.Adapters;
using RenveFen.Client.UserControls.Generic;

namespace RenveFen.Client.UserControls.Generic
{
	public class GenericUpdateFieldAction<TDto>
    {
        private readonly Action<TDto> _onChangeAction;

        public GenericUpdateFieldAction(Action<TDto> onChangeAction, params Expression<Func<TDto, object>>[] onChangeFieldExpressions)
        {
            _onChangeAction = onChangeAction;
        }

        /// <summary>
        /// Returns the delegate exactly as passed to the constructor, which may be null.
        /// </summary>
        public Action<TDto> OnChangeAction => _onChangeAction;

        private static LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(GenericUpdateFieldAction<TDto>));
    }

}
