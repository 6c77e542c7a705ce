/*
 * Base class for the settings controllers, marking them as application endpoints whose responses
 * render as HTML.
 */
namespace MultiPlug.Ext.CFX.Controllers.Settings
{
    using global::MultiPlug.Base.Http;
    using global::MultiPlug.Extension.Core.Attribute;

    [ HttpEndpointType(HttpEndpointType.Application) ]
    [ ViewAs( ViewAs.HTML ) ]
    public class SettingsApp : Controller { }
}
