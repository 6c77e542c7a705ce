namespace MultiPlug.Ext.CFX.Diagnostics
{
    /// <summary>
    /// Where a log entry comes from; cast to uint for the host's definitions.
    /// </summary>
    internal enum EventSources
    {
        Core,
        Endpoint
    }
}
