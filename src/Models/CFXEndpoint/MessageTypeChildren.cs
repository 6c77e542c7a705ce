/*
 * One row of a type description: a property's name and type name, or an enum value and its number.
 */
namespace MultiPlug.Ext.CFX.Models.CFXEndpoint
{
    public class MessageTypeChildren
    {
        public string Name { get; set; }
        public string Type { get; set; }
    }
}
