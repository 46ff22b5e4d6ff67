/*
 * Carries a grid cell's column and row indices plus two extras for cell-change handlers: a
 * read-only flag, fixed at construction, that marks a paste into several cells, and a settable
 * XmlDataGridMultiplePaste value. Each accessor wraps its work in a trace scope and logs the value
 * it returns or receives.
 */
using System.Windows.Forms;
using RenveFen.Data;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.GridView
{
  public class CellValueChangedEventArgs : DataGridViewCellEventArgs
  {
    private static readonly LoggerAdapter T = Tracer.Serilog.Adapters.LogManagerAdapter.GetLogger(typeof(CellValueChangedEventArgs));
    
    private readonly bool _multiplePaste;
    private XmlDataGridMultiplePaste _valueToUpdate;

    /// <summary>
    /// multiplePaste defaults to false, so callers that pass only the indices get a single-cell
    /// change.
    /// </summary>
    public CellValueChangedEventArgs(int columnIndex, int rowIndex, bool multiplePaste = false) : base(columnIndex, rowIndex)
    {
      _multiplePaste = multiplePaste;
    }

    public bool MultiplePasteCells
    {
      get
      {
        using var _ = T.TraceScope();
        
        var multiplePaste = _multiplePaste;
        T.TraceReturn(multiplePaste);
        return multiplePaste;
      }
    }

    public XmlDataGridMultiplePaste ValueToUpdate
    {
      get
      {
        using var _ = T.TraceScope();
        
        var valueToUpdate = _valueToUpdate;
        T.TraceReturn(valueToUpdate);
        return valueToUpdate;
      }

      set
      {
        using var _ = T.TraceScope(value);
        
        _valueToUpdate = value;
        T.TraceVoidReturn();
      }
    }
  }
}
