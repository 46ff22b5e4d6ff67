/*
 * Adds nested types to the partial form class (a row marker holding an insert-or-delete kind plus
 * an index, and a five-value step enum) and a static logger.
 */
using System;
using RenveFen.Tracer.Serilog.Adapters;
// ReSharper disable InconsistentNaming
// ReSharper disable InvertIf
// ReSharper disable MemberCanBePrivate.Local
// ReSharper disable UnusedMember.Local

namespace RenveFen.Client.Forms.Base
{
public partial class MergedReportWizardBaseForm 
{
#region RowTag
class RowTag
 {
 public RowType RowType
 {
  get;
  set;
 }
 
 public Int32 RowIndex
 {
  get;
  set;
 }
 }

#endregion
#region RowType

enum RowType
 {
 Insert,
 Delete
 }
#endregion
#region WizardStep

enum WizardStep
 {
 /// <summary>
 /// Numbering starts at 1, so the enum's default value 0 matches no named step.
 /// </summary>
 Step1 = 1,
 Step2 = 2,
 Step3 = 3,
 Step4 = 4,
 Step5 = 5
 }



 #endregion
private static LoggerAdapter _log = LogManagerAdapter.GetLogger(typeof(MergedReportWizardBaseForm));
}
}
