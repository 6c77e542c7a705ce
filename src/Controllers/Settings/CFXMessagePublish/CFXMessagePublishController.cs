namespace MultiPlug.Ext.CFX.Controllers.Settings.CFXMessagePublish
{
    using System.Linq;
    using System.Net;
    using MultiPlug.Base.Attribute;
    using MultiPlug.Base.Exchange;
    using MultiPlug.Base.Http;
    using MultiPlug.Ext.CFX.Components.CFXEndpoint;
    using MultiPlug.Ext.CFX.Models.CFXEndpoint;

    /// <summary>
    /// One published message type: its description and the subscriptions that feed it.
    /// </summary>
    [Route("cfxmessagepublish")]
    public class CFXMessagePublishController : SettingsApp
    {
        static CFXMessagePublish Find(string theGuid)
        {
            return Core.Instance.CFXEndpoints.SelectMany(endpoint => endpoint.Messages).FirstOrDefault(message => message.Properties.Guid == theGuid);
        }

        public Response Get(string id)
        {
            CFXMessagePublish Message = string.IsNullOrEmpty(id) ? null : Find(id);
            if (Message == null)
            {
                return new Response { StatusCode = HttpStatusCode.NotFound };
            }

            return new Response { Model = Message.Properties, Template = "CFXMessagePublishView" };
        }

        /// <summary>
        /// Adds a subscription, under a new guid, for each posted event id; an empty id adds nothing.
        /// </summary>
        public Response Post(string id, string[] EventId)
        {
            CFXMessagePublish Message = Find(id);
            if (Message != null && EventId != null)
            {
                foreach (string Id in EventId.Where(e => !string.IsNullOrWhiteSpace(e)))
                {
                    Message.Properties.Subscriptions.Add(new Subscription { Guid = System.Guid.NewGuid().ToString(), Id = Id });
                }
                Message.Hook();
            }

            return new Response
            {
                StatusCode = HttpStatusCode.MovedPermanently,
                Location = Context.Referrer
            };
        }

        public Response Delete(MessagePublishSubscriptionDelete theModel)
        {
            CFXMessagePublish Message = Find(theModel.Id);
            bool Removed = Message != null && Message.Properties.Subscriptions.RemoveAll(subscription => subscription.Guid == theModel.sub) > 0;
            return new Response { StatusCode = Removed ? HttpStatusCode.OK : HttpStatusCode.NotFound };
        }
    }
}
