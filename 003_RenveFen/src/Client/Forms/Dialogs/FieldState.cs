/*
 * Immutable cell Tag pairing a CFC id with a locked flag; the save command reads CfcId to key each
 * record.
 */
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Forms.Dialogs
{
	public class FieldState
	{
		private static readonly LoggerAdapter Log = LogManagerAdapter.GetLogger(typeof(FieldState));

		private readonly int cfcId;
		private readonly bool locked;

		public FieldState(int cfcId, bool locked)
		{
			this.cfcId = cfcId;
			this.locked = locked;
		}

		public int CfcId { get { return cfcId; } }
		public bool Locked { get { return locked; } }
	}
}
