namespace MultiPlug.Ext.CFX.Components.CFXEndpoint
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;
    using System.Runtime.Serialization;
    using global::CFX;
    using global::MultiPlug.Ext.CFX.Models.CFXEndpoint;

    /// <summary>
    /// One message type an endpoint publishes: each event on its subscriptions becomes one message.
    /// </summary>
    public class CFXMessagePublish
    {
        [DataMember]
        public CFXMessagePublishProperties Properties { get; set; }

        internal CFXEndpointComponent Endpoint { get; set; }

        /// <summary>
        /// Listens to each subscription once; called again after subscriptions are added.
        /// </summary>
        internal void Hook()
        {
            foreach (var Subscription in Properties.Subscriptions)
            {
                Subscription.Event -= OnEvent;
                Subscription.Event += OnEvent;
            }
        }

        /// <summary>
        /// Each top-level property takes the event value of its name. A value that does not convert
        /// sends nothing and is logged, since the host must not see the exception.
        /// </summary>
        void OnEvent(IDictionary<string, string> theValues)
        {
            try
            {
                var Message = (CFXMessage)Activator.CreateInstance(Properties.MessageType);
                foreach (PropertyInfo Property in Properties.MessageType.GetProperties())
                {
                    Type Type = Property.PropertyType;
                    if (theValues.TryGetValue(Property.Name, out string Value))
                    {
                        Property.SetValue(Message, Type.IsEnum ? Enum.Parse(Type, Value, true) : Type == typeof(Guid) ? Guid.Parse(Value) : Convert.ChangeType(Value, Type, CultureInfo.InvariantCulture));
                    }
                }
                Endpoint.Publish(Message);
            }
            catch (Exception theException)
            {
                Endpoint.LogError(theException);
            }
        }
    }
}
