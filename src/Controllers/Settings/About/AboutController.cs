namespace MultiPlug.Ext.CFX.Controllers.Settings.About
{
    using MultiPlug.Base.Attribute;
    using MultiPlug.Base.Http;
    using MultiPlug.Ext.CFX.Controllers.Settings.SharedRazor;

    [Route("about")]
    public class AboutController : SettingsApp
    {
        public Response Get()
        {
            return new Response { Template = Templates.SettingsAbout };
        }
    }
}
