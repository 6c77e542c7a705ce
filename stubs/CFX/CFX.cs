// Stand-in for the CFX SDK: the message base class, a few message types and the envelope a message travels in.
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CFX
{
    /// <summary>Base of every CFX message.</summary>
    public abstract class CFXMessage { }

    /// <summary>One message on the wire, with its name, time, id and sender, as JSON.</summary>
    public class CFXEnvelope
    {
        static readonly JsonSerializerOptions s_Options = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };

        public CFXEnvelope(CFXMessage theMessage)
        {
            MessageName = theMessage.GetType().FullName;
            MessageBody = theMessage;
        }

        public string MessageName { get; set; }
        public DateTime TimeStamp { get; set; } = DateTime.UtcNow;
        public Guid UniqueID { get; set; } = Guid.NewGuid();
        public string Source { get; set; }
        public object MessageBody { get; set; }

        public string ToJson() { return JsonSerializer.Serialize(this, s_Options); }
    }
}

namespace CFX.Production
{
    public enum WorkResult { Completed, Failed, Aborted }

    public class WorkStarted : CFXMessage
    {
        public Guid TransactionID { get; set; }
        public string PrimaryIdentifier { get; set; }
        public int Lane { get; set; }
    }

    public class WorkCompleted : CFXMessage
    {
        public Guid TransactionID { get; set; }
        public WorkResult Result { get; set; }
    }
}

namespace CFX.ResourcePerformance
{
    public enum FaultSeverity { Information, Minor, Major, Critical }

    public class Fault
    {
        public string FaultCode { get; set; }
        public FaultSeverity Severity { get; set; }
    }

    public class FaultOccurred : CFXMessage { public Fault Fault { get; set; } }
}
