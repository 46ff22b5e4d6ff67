/*
 * Groups a sheet name with an integration definition and a map definition, filled through settable
 * properties or seeded from a definition.
 */
namespace RenveFen.Data.DTO;
using RenveFen.Data.DataIntegration;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

public class IntegrationDefinitionAtomicReference
{
	private static LoggerAdapter sm_Log = LogManagerAdapter.GetLogger(typeof(IntegrationDefinitionAtomicReference));

	public string SheetName { get; set; }

	public global::RenveFen.Data.DataIntegration.IntegrationDefinition integrationDefinition { get; set; }

	public DataImportMapDefinition mapDefinition { get; set; }


	public IntegrationDefinitionAtomicReference()
	{
	}

	public IntegrationDefinitionAtomicReference(IntegrationDefinition definition)
	{
		// Read once, so later changes to definition.SheetName are not followed; a null definition
		// throws here.
		SheetName = definition.SheetName;
		// This constructor leaves mapDefinition null.
		integrationDefinition = definition;
	}
}
