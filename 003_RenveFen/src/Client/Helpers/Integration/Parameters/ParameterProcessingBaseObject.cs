using RenveFen.Tracer.Serilog.Attributes;
using System;
using RenveFen.Tracer.Serilog.Adapters;


namespace RenveFen.Client.Helpers.Integration.Parameters;

/// <summary>
/// This class describes a named input parameter
/// </summary>
[LogFlow( TraceLevel.Maximum )]
public abstract class ParameterProcessingBaseObject
{
	/// <summary>
	/// Setup info for the parameter
	/// </summary>
	public ParameterDisplayInfo DisplayInfo => _parameterDisplayInfo ??= InitialiseDisplayInfo();

	/// <summary>
	/// Filled lazily on first DisplayInfo read; a null result from InitialiseDisplayInfo is retried
	/// on every read.
	/// </summary>
	private ParameterDisplayInfo _parameterDisplayInfo;

	protected ParameterProcessingBaseObject()
	{
	}

	/// <summary>
	/// Input data type
	/// </summary>
	public abstract Type InputType { get; }

	/// <summary>
	/// Output data type
	/// </summary>
	public abstract Type OutputType { get; }

	/// <summary>
	/// Called from the DisplayInfo getter, not the constructor, so derived state set in
	/// constructors is available to it.
	/// </summary>
	protected abstract ParameterDisplayInfo InitialiseDisplayInfo();

	private static LoggerAdapter Logger = LogManagerAdapter.GetLogger( typeof( ParameterProcessingBaseObject ) );
}
