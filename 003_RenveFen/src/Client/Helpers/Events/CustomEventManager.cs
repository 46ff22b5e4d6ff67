/*
 * Holds a pair of grid event argument objects that the caller supplies and that stay readable and
 * replaceable through public properties. It also keeps a private map from an object key to a
 * handler for cell value changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using RenveFen.Client.Helpers.GridView;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Events
{
    public class CustomEventManager
    {
        #region _EventArg Properties
        public CellValueChangedEventArgs CellValueChangedArgs { get; set; }
        public DataGridViewCellEventArgs DataGridViewCellEventArgs { get; set; }
        #endregion

        //EventName,ActionToTake
        readonly private Dictionary<object, EventHandler<CellValueChangedEventArgs>> _eventHandlers = [];


        #region private props
        private    static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(CustomEventManager));
        #endregion //private props

        /// <summary>
        /// Create new instance
        /// </summary>
        public CustomEventManager(CellValueChangedEventArgs cellValueChangedArgs, System.Windows.Forms.DataGridViewCellEventArgs dataGridViewCellEventArgs)
        {
            // Both arguments are stored as given, with no null check, so either property may start
            // out null.
            CellValueChangedArgs = cellValueChangedArgs;
            DataGridViewCellEventArgs = dataGridViewCellEventArgs;
        }

    }
}
