using RenveFen.Data.DTO.CarbonX;
using RenveFen.Tracer;
using RenveFen.Logic.Services;

namespace RenveFen.Client.UserControls.Generic
{
	/// <summary>
	/// The arguments used when the save is hit.
	/// </summary>
	public class ItemSavingEventArgs : ItemSavedEventArgs
	{
		public ItemSavingEventArgs(DtoBase targetItem) : base( targetItem )
		{
			// A save proceeds unless a handler sets Cancel to true.
			this.Cancel = false;
		}
		public bool Cancel { get; set; }
	}
}
