/*
 * Defines the event log entries that the extension registers under DefinitionsId: a startup entry
 * from the core, plus received-message and error entries from endpoints. Codes and sources are
 * enum values cast to uint, and the "{0}" formats print the logged text unchanged.
 */
using System;
using System.Diagnostics.Contracts;
using MultiPlug.Base.Diagnostics;

namespace MultiPlug.Ext.CFX.Diagnostics
{
    internal class EventLogDefinitions
    {
        /// <summary>
        /// Also passed to Logging.New in Core when each endpoint's logger is created.
        /// </summary>
        internal const string DefinitionsId = "MultiPlug.Ext.CFX.EN";

        internal static EventLogDefinition[] Definitions { get; set; } = new EventLogDefinition[]
        {
            new EventLogDefinition
            {
                Code = (uint)EventCodes.Startup,
                Source = (uint)EventSources.Core,
                StringFormat = "Endpoint",
                Type = EventLogEntryType.Information
            },

            new EventLogDefinition
            {
                Code = (uint)EventCodes.CFXMessageReceived,
                Source = (uint)EventSources.Endpoint,
                StringFormat = "{0}",
                Type = EventLogEntryType.Information
            },

            new EventLogDefinition
            {
                Code = (uint)EventCodes.Error,
                Source = (uint)EventSources.Endpoint,
                StringFormat = "{0}",
                Type = EventLogEntryType.Error
            }
        };
    }
}
