/*
 * Event data that carries an item, its integer position and an optional integer tag; handlers can
 * reassign the item and tag, but the position is fixed at construction.
 */
namespace RenveFen.Utilities {
  using System;
  using RenveFen.Tracer.Serilog.Adapters;

  public class IndexedItemEventArgs<T> : EventArgs {
    private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(IndexedItemEventArgs<T>));

    private T item;
    private readonly int index;
    private int tag;

    public T Item {
      get { return item; }
      set { item = value; }
    }

    public int Index {
      get { return index; }
    }

    public int Tag {
      get { return tag; }
      set { tag = value; }
    }

    /// <summary>
    /// Tag keeps the int default of 0 when this constructor is used.
    /// </summary>
    public IndexedItemEventArgs(T item, int index) {
      Item = item;
      this.index = index;
    }

    public IndexedItemEventArgs(T item, int index, int tag) {
      Item = item;
      this.index = index;
      Tag = tag;
    }
  }

}
