namespace SpreadsheetGear.Drawing { class _d{} }
namespace SpreadsheetGear.Shapes { class _d{} }
namespace SpreadsheetGear.Data { class _d{} }
namespace SpreadsheetGear.Advanced.Cells { class _d{} }
namespace SpreadsheetGear.Charts { class _d{} }
namespace SpreadsheetGear.Controls { class _d{} }
namespace RenveFen.Client.Helpers.Components { public class ToolStripFontComboBox : System.Windows.Forms.ToolStripComboBox {} }
namespace RenveFen.Client { class WorksPhase {} }
namespace SpreadsheetGear.Drawing { public struct Color{} }
namespace RenveFen.Utilities { public partial class WorkbookUtils2 {} }
namespace RenveFen.Client.UserControls.Base { [System.Flags] public enum RenveFenWorksheetCellTypesX {None, MappingFile} }
