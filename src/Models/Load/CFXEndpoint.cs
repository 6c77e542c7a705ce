/*
 * Wraps one endpoint's properties as a single data member.
 */
using MultiPlug.Ext.CFX.Models.CFXEndpoint;
using System.Runtime.Serialization;

namespace MultiPlug.Ext.CFX.Models.Load
{
    public class CFXEndpoint
    {
        [DataMember]
        public CFXEndpointProperties Properties { get; set; }
    }
}
