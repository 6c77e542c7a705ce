namespace MultiPlug.Ext.CFX.Components.CFXEndpoint
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using Amqp;
    using global::CFX;
    using global::MultiPlug.Base.Exchange;
    using global::MultiPlug.Base.Exchange.API;
    using global::MultiPlug.Ext.CFX.Diagnostics;
    using global::MultiPlug.Ext.CFX.Models.CFXEndpoint;

    /// <summary>
    /// One endpoint's AMQP connection. Its settings are its base class, so it is listed and saved
    /// as they are.
    /// </summary>
    public class CFXEndpointComponent : CFXEndpointProperties, IDisposable
    {
        readonly ILoggingService m_LoggingService;
        readonly List<SenderLink> m_Senders = new List<SenderLink>();
        Connection m_Connection;

        public CFXEndpointComponent(string theGuid, ILoggingService theLoggingService)
        {
            Guid = theGuid;
            m_LoggingService = theLoggingService;
            Messages = new CFXMessagePublish[0];
            PublishChannels = new string[0];
            SubscribeChannels = new string[0];
        }

        public bool IsOpen { get; private set; }

        /// <summary>
        /// The log entries, newest last.
        /// </summary>
        public string Log { get { return string.Join(Environment.NewLine, m_LoggingService.Read()); } }

        public string LogEventId { get { return Guid + "_Log"; } }

        /// <summary>
        /// Message types are merged by name, so a saved form keeps each one's guid and
        /// subscriptions; a name that is no CFX message type is left out. The Guid never changes.
        /// </summary>
        public void UpdateProperties(CFXEndpointProperties theProperties)
        {
            Handle = theProperties.Handle;
            Protocol = theProperties.Protocol;
            Url = theProperties.Url;
            Username = theProperties.Username;
            Password = theProperties.Password;
            Certificate = theProperties.Certificate;
            // The forms always post one empty channel.
            PublishChannels = (theProperties.PublishChannels ?? new string[0]).Where(c => !string.IsNullOrWhiteSpace(c)).ToArray();
            SubscribeChannels = (theProperties.SubscribeChannels ?? new string[0]).Where(c => !string.IsNullOrWhiteSpace(c)).ToArray();

            var Merged = new List<CFXMessagePublish>();
            foreach (CFXMessagePublish Posted in theProperties.Messages ?? new CFXMessagePublish[0])
            {
                Type MessageType = MessageTypes.Find(Posted.Properties?.MessageTypeName);
                if (MessageType == null || Merged.Any(m => m.Properties.MessageType == MessageType))
                {
                    continue;
                }

                CFXMessagePublish Message = Messages.FirstOrDefault(m => m.Properties.MessageType == MessageType) ?? Posted;
                Message.Properties.Guid = Message.Properties.Guid ?? System.Guid.NewGuid().ToString();
                Message.Properties.Subscriptions = Message.Properties.Subscriptions ?? new List<Subscription>();
                Message.Properties.MessageType = MessageType;
                Message.Properties.BackGuid = Guid;
                Message.Endpoint = this;
                Message.Hook();
                Merged.Add(Message);
            }
            Messages = Merged.ToArray();
        }

        /// <summary>
        /// Attaches a sender per publish channel and a receiver per subscribe channel. A failure is
        /// logged, not thrown, so one endpoint that can't connect doesn't stop the others.
        /// </summary>
        public void Open()
        {
            try
            {
                var Given = new Address(Url);
                var Factory = new ConnectionFactory();
                if (!string.IsNullOrEmpty(Certificate))
                {
                    Factory.SSL.ClientCertificates.Add(X509CertificateLoader.LoadPkcs12FromFile(Certificate, null));
                }
                m_Connection = Factory.CreateAsync(new Address(Given.Host, Given.Port, Username, Password, "/", Given.Scheme)).GetAwaiter().GetResult();
                var Session = new Session(m_Connection);

                foreach (string Channel in PublishChannels)
                {
                    m_Senders.Add(new SenderLink(Session, "publish " + Channel, Channel));
                }

                foreach (string Channel in SubscribeChannels)
                {
                    new ReceiverLink(Session, "subscribe " + Channel, Channel).Start(10, (theLink, theMessage) =>
                    {
                        m_LoggingService.WriteEntry((uint)EventSources.Endpoint, (uint)EventCodes.CFXMessageReceived, theMessage.Body is byte[] Bytes ? Encoding.UTF8.GetString(Bytes) : theMessage.Body);
                        theLink.Accept(theMessage);
                    });
                }

                m_LoggingService.WriteEntry((uint)EventSources.Core, (uint)EventCodes.Startup);
                IsOpen = true;
            }
            catch (Exception theException)
            {
                LogError(theException);
                Close();
            }
        }

        public void Close()
        {
            IsOpen = false;
            m_Senders.Clear();
            m_Connection?.Close();
            m_Connection = null;
        }

        /// <summary>
        /// Closes the connection and lets go of the message types with their subscriptions.
        /// </summary>
        public void Dispose()
        {
            Close();
            Messages = new CFXMessagePublish[0];
        }

        /// <summary>
        /// Sends the message in a CFX envelope to each publish channel; nothing is sent while closed.
        /// </summary>
        internal void Publish(CFXMessage theMessage)
        {
            if (IsOpen)
            {
                string Json = new CFXEnvelope(theMessage) { Source = Handle }.ToJson();
                foreach (SenderLink Sender in m_Senders)
                {
                    Sender.Send(new Message(Json));
                }
            }
        }

        internal void LogError(Exception theException)
        {
            m_LoggingService.WriteEntry((uint)EventSources.Endpoint, (uint)EventCodes.Error, theException.Message);
        }
    }
}
