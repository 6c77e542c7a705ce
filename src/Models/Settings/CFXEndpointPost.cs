namespace MultiPlug.Ext.CFX.Models.Settings
{
    /// <summary>
    /// Fields of the endpoint settings form; MessageType has one name per message type to keep or
    /// add.
    /// </summary>
    public class CFXEndpointPost
    {
        public string Guid { get; set; }
        public string Handle { get; set; }
        public string Protocol { get; set; }
        public string Url { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Certificate { get; set; }
        public string[] PublishChannels { get; set; }
        public string[] SubscribeChannels { get; set; }
        public string[] MessageType { get; set; }
    }
}
