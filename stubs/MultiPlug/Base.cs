// Stand-in for the host program's API (MultiPlug.Base): only the types and members the extension calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;

namespace MultiPlug.Base
{
    /// <summary>Base of the host's models.</summary>
    public class MultiPlugBase { }
}

namespace MultiPlug.Base.Attribute
{
    /// <summary>The path, below the extension's settings, that a controller serves.</summary>
    public class RouteAttribute : System.Attribute
    {
        public RouteAttribute(string theRoute) { Route = theRoute; }
        public string Route { get; }
    }
}

namespace MultiPlug.Base.Http
{
    public enum HttpEndpointType { Application }
    public enum ViewAs { HTML }

    public class RequestContext { public string Referrer { get; set; } }

    /// <summary>A settings page; the host sets Context before it calls Get, Post or Delete.</summary>
    public class Controller { public RequestContext Context { get; } = new RequestContext(); }

    public class Response
    {
        public object Model { get; set; }
        public string Template { get; set; }
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.OK;
        public string Location { get; set; }
        public Exchange.Subscription[] Subscriptions { get; set; }
    }
}

namespace MultiPlug.Base.Exchange
{
    /// <summary>Ties a host event (Id) to the extension; the host fires it with the event's values.</summary>
    public class Subscription
    {
        [DataMember] public string Guid { get; set; }
        [DataMember] public string Id { get; set; }
        public event Action<IDictionary<string, string>> Event;
        public void Fire(IDictionary<string, string> theValues) { Event?.Invoke(theValues); }
    }
}

namespace MultiPlug.Base.Exchange.API
{
    using MultiPlug.Base.Diagnostics;

    public interface IMultiPlugServices { Logging Logging { get; } }

    public interface ILoggingService
    {
        void WriteEntry(uint theSource, uint theCode, params object[] theArguments);
        string[] Read();
    }

    /// <summary>The host's logs: definitions registered by id, one log a New.</summary>
    public class Logging
    {
        readonly Dictionary<string, EventLogDefinition[]> m_Definitions = new Dictionary<string, EventLogDefinition[]>();
        public void RegisterDefinitions(string theId, EventLogDefinition[] theDefinitions, bool theReplace) { m_Definitions[theId] = theDefinitions; }
        public ILoggingService New(string theName, string theDefinitionsId) { return new LoggingService(m_Definitions[theDefinitionsId]); }
    }

    /// <summary>Formats each entry with the definition of its source and code, and keeps it.</summary>
    class LoggingService : ILoggingService
    {
        readonly EventLogDefinition[] m_Definitions;
        readonly List<string> m_Entries = new List<string>();
        public LoggingService(EventLogDefinition[] theDefinitions) { m_Definitions = theDefinitions; }

        public void WriteEntry(uint theSource, uint theCode, params object[] theArguments)
        {
            var Definition = m_Definitions.First(d => d.Source == theSource && d.Code == theCode);
            lock (m_Entries) m_Entries.Add($"{DateTime.Now:s} {Definition.Type}: {string.Format(Definition.StringFormat, theArguments)}");
        }

        public string[] Read() { lock (m_Entries) return m_Entries.ToArray(); }
    }
}

namespace MultiPlug.Base.Diagnostics
{
    public enum EventLogEntryType { Error, Warning, Information }

    public class EventLogDefinition
    {
        public uint Code { get; set; }
        public uint Source { get; set; }
        public string StringFormat { get; set; }
        public EventLogEntryType Type { get; set; }
    }
}
