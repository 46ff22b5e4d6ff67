using System;

namespace RenveFen.Client.Forms.Integration.DataSources
{
    /// <summary>
    /// Raised by a data source control (DataSourceUserControlBase.ParametersUpdated) when the user changed its settings,
    /// so the importer can reread them.
    /// </summary>
    public class DataSourceParametersUpdatedEventArgs : EventArgs
    {
    }
}
