// Stand-in for the host program's web server and event exchange: routes a request to the extension's
// controllers, renders their templates with RazorLight, and hands fired events to the extension's subscriptions.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using System.Threading.Tasks;
using MultiPlug.Base.Attribute;
using MultiPlug.Base.Http;
using MultiPlug.Extension.Core;
using RazorLight;

namespace Host
{
    public class Server
    {
        /// <summary>How the host saves and loads an extension's data: its data members only.</summary>
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions
        {
            WriteIndented = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { DataMembersOnly } }
        };

        readonly MultiPlugExtension m_Extension;
        readonly Dictionary<string, Type> m_Controllers;
        readonly RazorLightEngine m_Engine;

        public Server(MultiPlugExtension theExtension)
        {
            m_Extension = theExtension;
            m_Controllers = theExtension.GetType().Assembly.GetTypes().Where(t => t.GetCustomAttribute<RouteAttribute>() != null)
                .ToDictionary(t => "/" + t.GetCustomAttribute<RouteAttribute>().Route, t => t);
            m_Engine = new RazorLightEngineBuilder().SetOperatingAssembly(typeof(Server).Assembly).UseNoProject().UseMemoryCachingProvider().Build();
            foreach (var Template in theExtension.RazorTemplates)
            {
                m_Engine.Options.DynamicTemplates[Template.Name] = Template.Template;
            }
        }

        static void DataMembersOnly(JsonTypeInfo theInfo)
        {
            foreach (var Property in theInfo.Properties.Where(p => p.AttributeProvider?.IsDefined(typeof(DataMemberAttribute), true) != true).ToList())
            {
                theInfo.Properties.Remove(Property);
            }
        }

        /// <summary>
        /// POST /event hands the other fields to each current subscription whose Id is the field id.
        /// Any other path is a controller's route; the HTTP verb names its method.
        /// </summary>
        public async Task<(int Status, string Location, string Body)> Handle(string theMethod, string thePath, NameValueCollection theFields, string theReferrer)
        {
            if (theMethod == "POST" && thePath == "/event")
            {
                var Values = theFields.AllKeys.Where(k => k != "id").ToDictionary(k => k, k => theFields.GetValues(k)[0]);
                var Subscriptions = m_Extension.Subscriptions.Where(s => s.Id == theFields["id"]).ToArray();
                foreach (var Subscription in Subscriptions)
                {
                    Subscription.Fire(Values);
                }
                return (200, null, $"delivered to {Subscriptions.Length}");
            }

            var Method = m_Controllers.TryGetValue(thePath, out Type Type) ? Type.GetMethod(theMethod[0] + theMethod.Substring(1).ToLowerInvariant()) : null;
            if (Method == null)
            {
                return (404, null, "");
            }

            var Controller = (Controller)Activator.CreateInstance(Type);
            Controller.Context.Referrer = theReferrer;
            var Response = (Response)Method.Invoke(Controller, Method.GetParameters().Select(p => Bind(p.ParameterType, p.Name, theFields)).ToArray());
            if (Response.StatusCode == HttpStatusCode.MovedPermanently || Response.Template == null)
            {
                return ((int)Response.StatusCode, Response.Location, "");
            }
            return ((int)Response.StatusCode, null, await m_Engine.CompileRenderAsync(Response.Template, Response.Model));
        }

        /// <summary>A field by name to a string or string[]; a model gets its string and string[] properties so.</summary>
        static object Bind(Type theType, string theName, NameValueCollection theFields)
        {
            if (theType == typeof(string) || theType == typeof(string[]))
            {
                string[] Values = theFields.GetValues(theName);
                return theType == typeof(string) ? Values?[0] : Values;
            }

            object Model = Activator.CreateInstance(theType);
            foreach (var Property in theType.GetProperties().Where(p => p.CanWrite && (p.PropertyType == typeof(string) || p.PropertyType == typeof(string[]))))
            {
                Property.SetValue(Model, Bind(Property.PropertyType, Property.Name, theFields));
            }
            return Model;
        }
    }
}
