// Stand-in for the host program's extension API (MultiPlug.Extension.Core): what the extension derives from and calls.
using MultiPlug.Base.Exchange;
using MultiPlug.Base.Exchange.API;
using MultiPlug.Base.Http;
using MultiPlug.Extension.Core.Http;

namespace MultiPlug.Extension.Core
{
    /// <summary>Base of an extension; the host's services are set before the derived constructor runs.</summary>
    public abstract class MultiPlugExtension
    {
        static readonly HostServices s_Services = new HostServices();

        protected MultiPlugExtension() { MultiPlugServices = s_Services; }

        protected IMultiPlugServices MultiPlugServices { get; }
        protected MultiPlugAPI MultiPlugAPI { get; } = new MultiPlugAPI();

        public virtual RazorTemplate[] RazorTemplates { get { return new RazorTemplate[0]; } }
        public virtual Subscription[] Subscriptions { get { return new Subscription[0]; } }
        public virtual object Save() { return null; }
        public virtual void Start() { }
        public virtual void Shutdown() { }
    }

    public class MultiPlugAPI { public HostEnvironment Environment { get; } = new HostEnvironment(); }
    public class HostEnvironment { public string MachineName { get; } = System.Environment.MachineName; }
    class HostServices : IMultiPlugServices { public Logging Logging { get; } = new Logging(); }
}

namespace MultiPlug.Extension.Core.Http
{
    /// <summary>A Razor template the host renders under Name.</summary>
    public class RazorTemplate
    {
        public RazorTemplate(string theName, string theTemplate) { Name = theName; Template = theTemplate; }
        public string Name { get; }
        public string Template { get; }
    }
}

namespace MultiPlug.Extension.Core.Attribute
{
    public class HttpEndpointTypeAttribute : System.Attribute { public HttpEndpointTypeAttribute(HttpEndpointType theType) { } }
    public class ViewAsAttribute : System.Attribute { public ViewAsAttribute(ViewAs theView) { } }
}
