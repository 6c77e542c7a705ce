/*
 * Template names shared by Response.Template in the controllers and the registrations in
 * CFX.RazorTemplates, so both sides use the same strings.
 */
namespace MultiPlug.Ext.CFX.Controllers.Settings.SharedRazor
{
    class Templates
    {
        internal const string SettingsNavigation = @"CFX_Settings_Navigation";
        internal const string SettingsHome = @"CFX_Settings_Home";
        internal const string SettingsAbout = @"CFX_Settings_About";
        internal const string SettingsEndpoint = @"CFX_Settings_Endpoint";
    }
}
