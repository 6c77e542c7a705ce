/*
 * Pairs an array of endpoint properties with a Guid string.
 */
using MultiPlug.Ext.CFX.Models.CFXEndpoint;

namespace MultiPlug.Ext.CFX.Models.Settings
{
    public class CFXEndpoints
    {
        public CFXEndpointProperties[] Endpoints { get; set; } 
        public string Guid { get; set; }
    }
}
