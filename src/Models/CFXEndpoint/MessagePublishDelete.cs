/*
 * Request body for the endpoint Delete action: EndpointId is matched to an endpoint Guid and
 * MessagePublishId to a message's Properties.Guid.
 */
namespace MultiPlug.Ext.CFX.Models.CFXEndpoint
{
    public class MessagePublishDelete
    {
        public string EndpointId { get; set; }
        public string MessagePublishId { get; set; }
    }
}
