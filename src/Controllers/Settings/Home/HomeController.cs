/*
 * Serves the extension's settings home page. Get lists the endpoints Core holds, together with the
 * machine name. Post adds endpoints from the submitted form and redirects back, and Delete removes
 * one endpoint by Guid.
 */
namespace MultiPlug.Ext.CFX.Controllers.Settings.Home
{
    using System.Collections.Generic;
    using System.Linq;
    using MultiPlug.Base.Attribute;
    using MultiPlug.Base.Exchange;
    using MultiPlug.Base.Http;
    using MultiPlug.Ext.CFX.Components.CFXEndpoint;
    using MultiPlug.Ext.CFX.Controllers.Settings.SharedRazor;
    using MultiPlug.Ext.CFX.Models.CFXEndpoint;
    using MultiPlug.Ext.CFX.Models.Settings;

    [Route("")]
    public class HomeController : SettingsApp
    {
        public Response Get()
        {
            // Endpoints holds the live CFXEndpointComponent objects typed as
            // CFXEndpointProperties; ToArray copies the references, not the objects.
            return new Response
            {
                Model = new Models.Settings.Home
                {
                    Guid = string.Empty,
                    Endpoints = Core.Instance.CFXEndpoints.ToArray<CFXEndpointProperties>(),
                    MachineName = Core.Instance.MachineName
                },

                Template = Templates.SettingsHome
            };
        }

        public Response Post(HomePost theModel)
        {
            var list = new List<CFXEndpointProperties>();

            // A null EndpointUrl yields an empty list, which AddEndpoint ignores.
            if (theModel.EndpointUrl != null)
            {
                // The three posted arrays are read at the same index, so Protocol and Handle need
                // at least as many entries as EndpointUrl, or the indexing throws.
                for (int EndpointI = 0; EndpointI < theModel.EndpointUrl.Length; EndpointI++)
                {
                    var NewEndpoint = new CFXEndpointProperties
                    {
                        Protocol = theModel.Protocol[EndpointI],
                        Url = theModel.EndpointUrl[EndpointI],
                        Handle = theModel.Handle[EndpointI]
                    };
                    list.Add(NewEndpoint);
                }
            }

            Core.Instance.AddEndpoint(list.ToArray());

            return new Response
            {
                StatusCode = System.Net.HttpStatusCode.MovedPermanently,
                Location = Context.Referrer
            };
        }

        /// <summary>
        /// Removes and disposes one endpoint; an unknown guid is a 404.
        /// </summary>
        public Response Delete(string id)
        {
            return new Response
            {
                StatusCode = Core.Instance.RemoveCFXEndpoint(id) ? System.Net.HttpStatusCode.OK : System.Net.HttpStatusCode.NotFound
            };
        }
    }
}
