/*
 * View model that CFXEndpointController.Get fills for one endpoint. The three MessageType arrays
 * run in parallel, with one entry per published message in the same order. Protocol has an
 * internal setter, so only code in this assembly can assign it.
 */
namespace MultiPlug.Ext.CFX.Models.Settings
{
    public class CFXEndpointGet
    {
        public string Guid { get; set; }
        public string Handle { get; set; }
        public string Url { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Certificate { get; set; }
        public string[] PublishChannels { get; set; }
        public string[] SubscribeChannels { get; set; }
        public string Log { get; set; }
        public bool IsOpen { get; set; }
        public string[] MessageTypeNameGuid { get; set; }
        public string[] MessageTypeName { get; set; }
        public string[] MessageTypeSubscriptionsCount { get; set; }

        public string Protocol { get; internal set; }
    }
}
