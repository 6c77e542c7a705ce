/*
 * Holds the extension's single shared state: the array of endpoint components, the host services
 * and the machine name. The host calls Init, then Load to rebuild endpoints from saved properties,
 * then Start and Stop to open and close them. The settings controllers add and remove endpoints
 * while it runs. The shown code never changes the CFXEndpoints array in place; each change builds
 * a new array and assigns it, so a loop already walking the old array is unaffected.
 */
namespace MultiPlug.Ext.CFX
{
    using global::MultiPlug.Base.Exchange.API; 
    using global::MultiPlug.Ext.CFX.Models.Load;
    using global::MultiPlug.Ext.CFX.Components.CFXEndpoint;
    using global::MultiPlug.Ext.CFX.Models.CFXEndpoint;
    using global::MultiPlug.Ext.CFX.Diagnostics;
    using System.Runtime.Serialization;
    using System;
    using System.Linq;
    using System.Collections.Generic;

    public class Core
    {
        static Core m_Instance;
        /// <summary>
        /// Makes repeated Start or Stop calls do nothing.
        /// </summary>
        bool m_Started;

        /// <summary>
        /// Must run before Load or AddEndpoint, since both create loggers through these services.
        /// </summary>
        internal void Init(IMultiPlugServices theMultiPlugServices)
        {
            m_MultiPlugServices = theMultiPlugServices;
        }
        
        internal bool RemoveCFXEndpoint(string theEndpointGuid)
        {
            var endpointComponentToRemove = CFXEndpoints.FirstOrDefault(ep => ep.Guid == theEndpointGuid);

            if (endpointComponentToRemove != null)
            {
                // The component is disposed first, and then a new array without it replaces
                // CFXEndpoints.
                endpointComponentToRemove.Dispose();
                
                // Now remove it from the collection
                var updatedEndpoints = CFXEndpoints.ToList();
                updatedEndpoints.Remove(endpointComponentToRemove);
                CFXEndpoints = updatedEndpoints.ToArray();
                
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Created lazily on first access; because the constructor is private, this getter is the
        /// only way to obtain a Core.
        /// </summary>
        public static Core Instance
        {
            get
            {
                if(m_Instance == null)
                {
                    m_Instance = new Core();
                }
                return m_Instance;
            }
        }

        private IMultiPlugServices m_MultiPlugServices;

        internal string MachineName { get; set; }

        [DataMember]
        public CFXEndpointComponent[] CFXEndpoints { get; set; } = new CFXEndpointComponent[0];

        DateTime m_LastStateChange = System.DateTime.Now;

        private Core(){ }

        public void Load(Root theLoadModel)
        {
            // A null endpoint list leaves the current endpoints as they are; otherwise the whole
            // array is replaced, not merged.
            if (theLoadModel.CFXEndpoints != null)
            {
                List<CFXEndpointComponent> components = new List<CFXEndpointComponent>();

                foreach (CFXEndpointProperties EndpointProperties in theLoadModel.CFXEndpoints)
                {
                    // Loaded endpoints keep their saved Guid, which also keys their logger; Start
                    // opens them, not this method.
                    ILoggingService LoggingService = m_MultiPlugServices.Logging.New(EndpointProperties.Guid, EventLogDefinitions.DefinitionsId);
                    CFXEndpointComponent NewEndpoint = new CFXEndpointComponent(EndpointProperties.Guid, LoggingService);

                    NewEndpoint.UpdateProperties(EndpointProperties);

                    components.Add(NewEndpoint);
                }
                CFXEndpoints = components.ToArray();
            }
        }

        /// <summary>
        /// Endpoints whose Url already appears in the list or earlier in the input are skipped, so
        /// posting the same Url twice adds it only once. An empty input changes nothing.
        /// </summary>
        internal void AddEndpoint(CFXEndpointProperties[] theNewEndpoints)
        {
            if (theNewEndpoints.Any())
            {
                List<CFXEndpointComponent> components = new List<CFXEndpointComponent>();

                // Stays false when every input Url is a duplicate, so CFXEndpoints keeps the same
                // array.
                var hasUpdatedList = false;

                foreach (var EndpointProperties in theNewEndpoints)
                {
                    // Check if we already have this endpoint in the list or in this input
                    var item = CFXEndpoints.Concat(components).FirstOrDefault(endpoint => endpoint.Url == EndpointProperties.Url);
                    // Example: with Url A already present and input A, B, B, a single B is added,
                    // because the second B matches the one already queued in components.
                    if (item == null)
                    {
                        hasUpdatedList = true;
                        // Takes the second four-character group of a fresh GUID, e.g. "d3f1" from
                        // "a1b2c3d4-d3f1-…".
                        string NewGuid = Guid.NewGuid().ToString().Substring(9, 4);
                        ILoggingService LoggingService = m_MultiPlugServices.Logging.New(NewGuid, EventLogDefinitions.DefinitionsId);
                        CFXEndpointComponent NewEndpoint = new CFXEndpointComponent(NewGuid, LoggingService);

                        NewEndpoint.UpdateProperties(EndpointProperties);

                        components.Add(NewEndpoint);
                    }
                }

                if (hasUpdatedList)
                {
                    var newList = CFXEndpoints.ToList();
                    newList.AddRange(components);
                    CFXEndpoints = newList.ToArray();
                }
            }
        }

        public void Start()
        {
            if (m_Started)
            {
                return;
            }

            // Opens the endpoints in the array at this moment.
            foreach (var EndPoint in CFXEndpoints)
            {
                EndPoint.Open();
            }

            m_Started = true;
        }

        public void Stop()
        {
            if (!m_Started)
            {
                return;
            }

            foreach(var EndPoint in CFXEndpoints)
            {
                EndPoint.Close();
            }

            m_Started = false;
        }
    }
}
