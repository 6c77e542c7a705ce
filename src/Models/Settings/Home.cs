/*
 * Model for the settings home page; HomeController.Get fills Endpoints, MachineName and an empty
 * Guid, but not CFXEndpointsCount.
 */
namespace MultiPlug.Ext.CFX.Models.Settings
{
    using MultiPlug.Base;
    using MultiPlug.Ext.CFX.Models.CFXEndpoint;

    public class Home : MultiPlugBase
    {
        public string CFXEndpointsCount { get; set; }
        public CFXEndpointProperties[] Endpoints { get; set; }
        public string Guid { get; set; }
        public string MachineName { get; set; }
    }
}
