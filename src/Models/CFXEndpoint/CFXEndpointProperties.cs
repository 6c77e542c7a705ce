/*
 * Holds the settings for one CFX endpoint. Root.CFXEndpoints carries these to Core.Load, and
 * UpdateProperties applies them to a component. HomeController uses CFXEndpointComponent as this
 * type, so the same members also describe a live endpoint.
 */
using MultiPlug.Base;
using MultiPlug.Ext.CFX.Components.CFXEndpoint;
using System.Runtime.Serialization;

namespace MultiPlug.Ext.CFX.Models.CFXEndpoint
{
    public class CFXEndpointProperties : MultiPlugBase
    {
        [DataMember]
        public string Guid { get; set; }
        [DataMember]
        public string Handle { get; set; }
        [DataMember]
        public string Protocol { get; set; }
        [DataMember]
        public string Url { get; set; }
        [DataMember]
        public string Username { get; set; }
        [DataMember]
        public string Password { get; set; }
        [DataMember]
        public string Certificate { get; set; }

        [DataMember]
        public CFXMessagePublish[] Messages { get; set; }
        [DataMember]
        public string[] PublishChannels { get; set; }
        [DataMember]
        public string[] SubscribeChannels { get; set; }
    }
}
