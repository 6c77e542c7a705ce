/*
 * Serves the settings page for one CFX endpoint, found by its Guid among
 * Core.Instance.CFXEndpoints. Get flattens the endpoint and its published message types into a
 * view model. Post pushes the edited form values into the live endpoint through UpdateProperties
 * and redirects back. Delete drops one message type from the endpoint's Messages array. Each
 * action looks the endpoint up again, so it acts on whatever array Core holds at that moment.
 */
namespace MultiPlug.Ext.CFX.Controllers.Settings.CFXEndpoint
{
    using System;
    using System.Linq;
    using System.Net;
    using MultiPlug.Base.Attribute;
    using MultiPlug.Base.Exchange;
    using MultiPlug.Base.Http;
    using MultiPlug.Ext.CFX.Components.CFXEndpoint;
    using MultiPlug.Ext.CFX.Controllers.Settings.SharedRazor;
    using MultiPlug.Ext.CFX.Models.CFXEndpoint;
    using MultiPlug.Ext.CFX.Models.Settings;

    [Route("cfxendpoint")]
    public class CFXEndpointController : SettingsApp
    {
        public Response Get(string id)
        {
            CFXEndpointComponent EndpointComponent = null;
            // A null or empty id skips the lookup and falls through to the 404 below.
            if (!string.IsNullOrEmpty(id))
            {
                EndpointComponent = Core.Instance.CFXEndpoints.FirstOrDefault(endpoint => endpoint.Guid == id);
            }

            if (null == EndpointComponent)
            {
                return new Response { StatusCode = HttpStatusCode.NotFound };
            }

            var response = new Response();

            // The three MessageType arrays are parallel: index i of each describes the same
            // message, in the order of EndpointComponent.Messages, and the subscription count is
            // sent as text.
            response.Model = new CFXEndpointGet
            {
                Guid = EndpointComponent.Guid,
                Handle = EndpointComponent.Handle,
                Protocol = EndpointComponent.Protocol,
                Url = EndpointComponent.Url,
                Username = EndpointComponent.Username,
                Password = EndpointComponent.Password,
                Certificate = EndpointComponent.Certificate,
                PublishChannels = EndpointComponent.PublishChannels,
                SubscribeChannels = EndpointComponent.SubscribeChannels,
                Log = EndpointComponent.Log,
                IsOpen = EndpointComponent.IsOpen,
                MessageTypeNameGuid = EndpointComponent.Messages.Select(m => m.Properties.Guid).ToArray(),
                MessageTypeName = EndpointComponent.Messages.Select(m => m.Properties.MessageTypeName).ToArray(),
                MessageTypeSubscriptionsCount = EndpointComponent.Messages.Select(m => m.Properties.Subscriptions.Count.ToString()).ToArray()
            };

            response.Template = Templates.SettingsEndpoint;

            // Subscribes the response to the endpoint's LogEventId under the fixed guid
            // "LogEventId".
            response.Subscriptions = new Subscription[] { new Subscription { Guid = "LogEventId", Id = EndpointComponent.LogEventId } };
            
            return response;
        }

        public Response Post(CFXEndpointPost theModel)
        {
            // An unknown Guid leaves endpointComponent null, so nothing is updated, but the
            // redirect below still happens.
            var endpointComponent = Core.Instance.CFXEndpoints.FirstOrDefault(endpoint => endpoint.Guid == theModel.Guid);

            CFXMessagePublish[] messages = new CFXMessagePublish[0];
            // When no message types are posted, an empty array is passed instead of null.
            if (theModel.MessageType != null)
            {
                // Posted message types carry only a name; UpdateProperties merges them by name
                // into the endpoint's current messages.
                messages = theModel.MessageType.Select(m => new CFXMessagePublish { Properties = new CFXMessagePublishProperties { MessageTypeName = m } }).ToArray();
            }

            if (endpointComponent != null)
            {
                // Log and IsOpen are not part of the posted model, so they are not passed on here.
                endpointComponent.UpdateProperties(new CFXEndpointProperties
                {
                    Guid = theModel.Guid,
                    Handle = theModel.Handle,
                    Protocol = theModel.Protocol,
                    Url = theModel.Url,
                    Username = theModel.Username,
                    Password = theModel.Password,
                    Certificate = theModel.Certificate,
                    PublishChannels = theModel.PublishChannels,
                    SubscribeChannels = theModel.SubscribeChannels,

                    Messages = messages
                });
            }

            // MovedPermanently with the referrer as Location sends the browser back to the page
            // the form was posted from.
            return new Response
            {
                StatusCode = HttpStatusCode.MovedPermanently,
                Location = Context.Referrer
            };
        }

        /// <summary>
        /// Removes one message type, with its subscriptions, from its endpoint.
        /// </summary>
        public Response Delete(MessagePublishDelete theModel)
        {
            var endpointComponent = Core.Instance.CFXEndpoints.FirstOrDefault(endpoint => endpoint.Guid == theModel.EndpointId);
            // The null-conditional lookup makes an unknown endpoint and an unknown message both
            // end in the 404 below.
            var message = endpointComponent?.Messages.FirstOrDefault(m => m.Properties.Guid == theModel.MessagePublishId);

            if (message == null)
            {
                return new Response { StatusCode = HttpStatusCode.NotFound };
            }

            // Messages is an array, so a new one is built without the entry; the filter compares
            // by reference, so only that exact object is dropped.
            endpointComponent.Messages = endpointComponent.Messages.Where(m => m != message).ToArray();
            return new Response { StatusCode = HttpStatusCode.OK };
        }
    }
}
