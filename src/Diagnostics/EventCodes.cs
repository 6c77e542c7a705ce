namespace MultiPlug.Ext.CFX.Diagnostics
{
    /// <summary>
    /// What a log entry tells; cast to uint for the host's definitions.
    /// </summary>
    internal enum EventCodes
    {
        Startup,
        CFXMessageReceived,
        Error
    }
}
