/*
 * Holds the fixed display data for one parameter: its category, name, optional tooltip and the
 * text inserted when it is picked.
 */
using RenveFen.Tracer.Serilog.Attributes;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Integration.Parameters;

[LogFlow( TraceLevel.Maximum )]
public class ParameterDisplayInfo
{
	public ParameterDisplayInfo( string category, string name, string tooltip = null, string textToInsert = null )
	{
		myCategory     = category;
		myName         = name;
		myTooltip      = tooltip;
		// A null textToInsert falls back to Name, which reads myName, so myName must be assigned
		// first. An empty string is kept as given.
		myTextToInsert = textToInsert ?? Name;
	}

	public string Category => myCategory;

	public string Name => myName;

	public string TextToInsert => myTextToInsert;

	public string Tooltip => myTooltip;

	private readonly string myCategory;
	private readonly string myName;
	private readonly string myTextToInsert;
	private readonly string myTooltip;
	private static   LoggerAdapter Logger = LogManagerAdapter.GetLogger( typeof( ParameterDisplayInfo ) );
}
