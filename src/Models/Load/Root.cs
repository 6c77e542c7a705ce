/*
 * Load model read by Core.Load; a null CFXEndpoints leaves the current endpoints untouched.
 */
using MultiPlug.Ext.CFX.Models.CFXEndpoint;
using System.Runtime.Serialization;

namespace MultiPlug.Ext.CFX.Models.Load
{
    public class Root
    {
        [DataMember]
        public CFXEndpointProperties[] CFXEndpoints { get; set; }
    }
}
