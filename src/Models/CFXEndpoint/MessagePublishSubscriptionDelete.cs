/*
 * Holds two strings, Id and sub.
 */
namespace MultiPlug.Ext.CFX.Models.CFXEndpoint
{
    public class MessagePublishSubscriptionDelete
    {
        public string Id { get; set; }
        public string sub { get; set; }
    }
}
