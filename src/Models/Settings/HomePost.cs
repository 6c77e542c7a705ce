/*
 * Form body for adding endpoints, read by the same index across all three arrays.
 */
namespace MultiPlug.Ext.CFX.Models.Settings
{
    public class HomePost
    {
        public string[] Protocol { get; set; }
        public string[] EndpointUrl { get; set; }
        public string[] Handle { get; set; }
    }
}
