/*
 * Supplies event-argument types for saving DTO items and a DTO-typed lookup-info class.
 * ItemSavedEventArgs carries the item, and ItemSavingEventArgs adds a Cancel flag that starts
 * false. Each class holds its own static logger created for its own type.
 */
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Linq.Expressions;
using System.Windows.Forms;
using RenveFen.Data.DTO.CarbonX;
using RenveFen.Utilities;

namespace RenveFen.UserControls.Generic
    {
    public class GenericLookupInfo<TDto> : GenericLookupInfo where TDto : DtoBase
        {
        static new RenveFen.Tracer.Serilog.Adapters.LoggerAdapter _logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(GenericLookupInfo<TDto>));
        }

    public class ItemSavedEventArgs : EventArgs
        {
        /// <summary>
        /// The item is stored as given, with no null check.
        /// </summary>
        public ItemSavedEventArgs(DtoBase targetItem)
            {
            this.targetItem = targetItem;
            }

        public DtoBase TargetItem => targetItem;

        static new RenveFen.Tracer.Serilog.Adapters.LoggerAdapter _logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ItemSavedEventArgs));

        DtoBase targetItem;
        }

    public class ItemSavingEventArgs : ItemSavedEventArgs
        {
        public ItemSavingEventArgs(DtoBase targetItem) : base(targetItem)
            {
            Cancel = false;
            }
        /// <summary>
        /// A handler sets this to true to ask that the save not proceed.
        /// </summary>
        public bool Cancel { get => cancel; set => cancel = value; }

        static new RenveFen.Tracer.Serilog.Adapters.LoggerAdapter _logger = RenveFen.Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(ItemSavingEventArgs));

        bool cancel;
        }
    }
