/*
 * One described type: its name plus the rows for its properties or enum values.
 */
namespace MultiPlug.Ext.CFX.Models.CFXEndpoint
{
    public class MessageTypeProperty
    {
        public string Name { get; set; }
        
        public MessageTypeChildren[] Types { get; set; }
    }
}
