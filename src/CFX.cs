/*
 * Connects the CFX extension to the MultiPlug host by forwarding its lifecycle calls to the shared
 * Core instance. The constructor registers the extension's event log definitions and passes the
 * host services to Core. This must happen before Load, because Core.Load creates a logger for each
 * endpoint through those services. RazorTemplates and Subscriptions are computed on each read,
 * from resources and from Core's current endpoints.
 */
namespace MultiPlug.Ext.CFX
{
    using global::MultiPlug.Base.Exchange.API;
    using global::MultiPlug.Ext.CFX.Diagnostics;
    using global::MultiPlug.Extension.Core.Http;
    using System.Collections.Generic;
    using global::MultiPlug.Base.Exchange;
    using global::MultiPlug.Extension.Core;
    using global::MultiPlug.Ext.CFX.Models.Load;
    using global::MultiPlug.Ext.CFX.Components.CFXEndpoint;
    using global::MultiPlug.Ext.CFX.Properties;

    public class CFX : MultiPlugExtension
    {
        public CFX()
        {
            // Registered under the same DefinitionsId that Core passes to Logging.New, so each
            // endpoint logger is created against these definitions.
            MultiPlugServices.Logging.RegisterDefinitions(EventLogDefinitions.DefinitionsId, EventLogDefinitions.Definitions, true);

            Core.Instance.Init(MultiPlugServices);
            Core.Instance.MachineName = MultiPlugAPI.Environment.MachineName;
        }

        public override RazorTemplate[] RazorTemplates
        {
            get
            {
                // Each entry pairs a template name, which controllers put in Response.Template,
                // with its resource; the message publish view uses a literal name instead of a
                // Templates constant.
                return new RazorTemplate[5]
                {
                    new RazorTemplate(MultiPlug.Ext.CFX.Controllers.Settings.SharedRazor.Templates.SettingsNavigation, Resources.SettingsNavigation),
                    new RazorTemplate(MultiPlug.Ext.CFX.Controllers.Settings.SharedRazor.Templates.SettingsHome, Resources.Home),
                    new RazorTemplate(MultiPlug.Ext.CFX.Controllers.Settings.SharedRazor.Templates.SettingsEndpoint, Resources.CFXEndpoint),
                    new RazorTemplate("CFXMessagePublishView", Resources.CFXMessagePublish),
                    new RazorTemplate(MultiPlug.Ext.CFX.Controllers.Settings.SharedRazor.Templates.SettingsAbout, Resources.SettingsAbout)
                };
            }
        }

        public override Subscription[] Subscriptions
        {
            get
            {
                // Built fresh on every read, so it reflects whichever endpoints and messages Core
                // holds at that moment.
                List<Subscription> subscriptions = new List<Subscription>();

                foreach (CFXEndpointComponent EndpointComponent in Core.Instance.CFXEndpoints)
                {
                    foreach (CFXMessagePublish Message in EndpointComponent.Messages)
                    {
                        // A message whose Properties or Subscriptions is null contributes nothing
                        // instead of throwing.
                        if (Message?.Properties?.Subscriptions != null)
                        {
                            subscriptions.AddRange(Message.Properties.Subscriptions);
                        }
                    }
                }

                return subscriptions.ToArray();
            }
        }

        public void Load(Root theRoot)
        {
            Core.Instance.Load(theRoot);
        }

        public override object Save()
        {
            // Returns the Core object itself, whose CFXEndpoints property carries the [DataMember]
            // attribute.
            return Core.Instance;
        }

        public override void Start()
        {
            Core.Instance.Start();
        }

        public override void Shutdown()
        {
            Core.Instance.Stop();
        }
    }
}
