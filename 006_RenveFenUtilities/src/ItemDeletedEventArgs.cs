/*
 * Event data for an item reported as deleted: the item, the index it was deleted from and a Kept
 * flag, all set once by the constructor and exposed without setters.
 */
namespace RenveFen.Utilities {
  using System;
  using RenveFen.Tracer.Serilog.Adapters;

  public class ItemDeletedEventArgs<T> : EventArgs {
    private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(ItemDeletedEventArgs<T>));

    private readonly T item;
    private readonly int deletedIndex;
    private readonly bool kept;

    public T Item {
      get { return item; }
    }

    public int DeletedIndex {
      get { return deletedIndex; }
    }

    public bool Kept {
      get { return kept; }
    }
    
    /// <summary>
    /// The index argument becomes DeletedIndex, and keep becomes Kept.
    /// </summary>
    public ItemDeletedEventArgs(T item, int index, bool keep) {
      this.item = item;
      deletedIndex = index;
      kept = keep;
    }
  }

}
