/*
 * Describes one message type that an endpoint publishes, with its Guid, its subscriptions and a
 * readable name. Setting MessageType reflects over the type and fills MessageTypeProperties with
 * one entry for the type itself. It adds one more entry for each enum or non-string class reached
 * through the type's properties, in breadth-first order. MessageTypeName is a data member, while
 * MessageType and the generated description are not.
 */
namespace MultiPlug.Ext.CFX.Models.CFXEndpoint
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using global::MultiPlug.Ext.CFX.Components.CFXEndpoint;
    using global::MultiPlug.Base.Exchange;

    public class CFXMessagePublishProperties
    {
        [DataMember]
        public string Guid { get; set; }

        [DataMember]
        public List<Subscription> Subscriptions { get; set; }

        private Type m_MessageType;
        public Type MessageType
        {
            get
            {
                return m_MessageType;
            }
            set
            {
                // The setter needs a non-null type, because value.Name is read right away.
                m_MessageType = value;

                // The root entry uses this spaced name, while the nested entries below keep the
                // raw Type.Name.
                MessageTypeName = MessageTypes.AddSpacesToSentence(value.Name, true);

                List<MessageTypeProperty> Model = new List<MessageTypeProperty>();

                List<Type> Types = new List<System.Type>();

                List<MessageTypeChildren> container = new List<MessageTypeChildren>();

                // Every type queued so far, the root included, so each is described once.
                List<Type> Seen = new List<System.Type> { value };

                foreach (PropertyInfo M in value.GetProperties())
                {
                    container.Add( new MessageTypeChildren { Name = M.Name, Type = M.PropertyType.Name });

                    // Enums and reference types other than string get an entry of their own; value
                    // types such as int or DateTime appear only as a row here.
                    if (M.PropertyType.IsEnum || (M.PropertyType.IsClass && !M.PropertyType.IsPrimitive && M.PropertyType != typeof(string)))
                    {
                        if(!Seen.Contains(M.PropertyType))
                        {
                            Seen.Add(M.PropertyType);
                            Types.Add(M.PropertyType);
                        }
                    }
                }

                Model.Add(new MessageTypeProperty { Name = MessageTypeName, Types = container.ToArray() });

                // Breadth-first walk, one level of nested types per pass. A type already seen is not
                // queued again, so one reached at several depths is listed once and a type that
                // refers back to itself, directly or through others, ends the walk.
                while (Types.Any())
                {
                    // NextPass holds the current level while Types collects the next one.
                    List<Type> NextPass = Types;
                    Types = new List<System.Type>();
                    foreach (var NextType in NextPass)
                    {
                        List<MessageTypeChildren> nextContainer = new List<MessageTypeChildren>();
                        foreach (PropertyInfo M in NextType.GetProperties())
                        {
                            nextContainer.Add(new MessageTypeChildren { Name = M.Name, Type = M.PropertyType.Name });

                            if (M.PropertyType.IsEnum || (M.PropertyType.IsClass && !M.PropertyType.IsPrimitive && M.PropertyType != typeof(string)))
                            {
                                if (!Seen.Contains(M.PropertyType))
                                {
                                    Seen.Add(M.PropertyType);
                                    Types.Add(M.PropertyType);
                                }
                            }
                        }

                        // An enum also lists each named value with its integer value as text; for
                        // example, Ready = 2 gives Name "Ready" and Type "2".
                        if (NextType.IsEnum)
                        {
                            Array values = Enum.GetValues(NextType);
                            for (var eValue = 0; eValue < values.Length; eValue++)
                            {
                                nextContainer.Add(new MessageTypeChildren { Name = values.GetValue(eValue).ToString(), Type = ((int)values.GetValue(eValue)).ToString() });
                            }
                        }

                        Model.Add(new MessageTypeProperty { Name = NextType.Name, Types = nextContainer.ToArray() });
                    }
                }

                MessageTypeProperties = Model.ToArray();
            }
        }

        [DataMember]
        public string MessageTypeName { get; set; }

        /// <summary>
        /// Not a data member; rebuilt whenever MessageType is set, which UpdateProperties also does
        /// after a reload.
        /// </summary>
        public MessageTypeProperty[] MessageTypeProperties { get; set; } 

        [DataMember]
        public string BackGuid { get; set; }

    }
}
