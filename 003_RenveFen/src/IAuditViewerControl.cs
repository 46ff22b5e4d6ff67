using DevExpress.XtraEditors;

/// <summary>
/// To be used for audit viewer in a control setting
/// </summary>
public interface IAuditViewerControl
{
    /// <summary>
    /// Names the entity whose audit entries this control shows.
    /// </summary>
    string AuditEntity { get; }
}
