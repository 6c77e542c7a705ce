using System;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Amqp;
using Host;
using MultiPlug.Ext.CFX;
using MultiPlug.Ext.CFX.Components.CFXEndpoint;
using MultiPlug.Ext.CFX.Models.CFXEndpoint;
using MultiPlug.Ext.CFX.Models.Load;
using Xunit;

/// <summary>
/// Drives the extension as the host does: Load, Start, Shutdown, Save, and requests through the
/// host's server. Core is one instance for the run, so each test makes its own endpoints.
/// </summary>
public class CFXTests
{
    const string Broker = "amqp://127.0.0.1:5672";
    static readonly MultiPlug.Ext.CFX.CFX s_Extension = new MultiPlug.Ext.CFX.CFX();
    static readonly Server s_Server = new Server(s_Extension);

    static Task<(int Status, string Location, string Body)> Call(string theMethod, string thePath, string theFields = "")
    {
        return s_Server.Handle(theMethod, thePath, HttpUtility.ParseQueryString(theFields), "back");
    }

    static CFXEndpointComponent[] Load(string theJson)
    {
        s_Extension.Load(JsonSerializer.Deserialize<Root>(theJson, Server.Json));
        return Core.Instance.CFXEndpoints;
    }

    static CFXEndpointComponent Endpoint(string theHandle)
    {
        return Core.Instance.CFXEndpoints.Single(e => e.Handle == theHandle);
    }

    static string Queue()
    {
        return "/queue/test-" + Guid.NewGuid();
    }

    [Fact]
    public void SaveGivesBackWhatLoadTook()
    {
        Load("""{"CFXEndpoints":[{"Guid":"ab12","Handle":"saved","Url":"amqp://x","PublishChannels":["/queue/a",""], "Messages":[{"Properties":{"Guid":"m1","MessageTypeName":"Work Completed","Subscriptions":[{"Guid":"s1","Id":"done"}]}}]}]}""");

        var Saved = JsonSerializer.Deserialize<Root>(JsonSerializer.Serialize(s_Extension.Save(), Server.Json), Server.Json).CFXEndpoints.Single();
        var Message = Saved.Messages.Single().Properties;
        Assert.Equal(("ab12", "/queue/a", "m1", "done", "ab12"), (Saved.Guid, Saved.PublishChannels.Single(), Message.Guid, Message.Subscriptions.Single().Id, Message.BackGuid));
        Assert.Equal("s1", s_Extension.Subscriptions.Single().Guid);
    }

    [Fact]
    public void StartOpensEachEndpointOnceAndAnUnreachableOneLogsWhy()
    {
        Load($$"""{"CFXEndpoints":[{"Guid":"op1","Handle":"up","Url":"{{Broker}}","Username":"guest","Password":"guest"}, {"Guid":"op2","Handle":"down","Url":"amqp://127.0.0.1:5999"}]}""");
        s_Extension.Start();
        s_Extension.Start();
        var (Up, Down) = (Endpoint("up"), Endpoint("down"));
        Assert.True(Up.IsOpen);
        Assert.Single(Up.Log.Split('\n'), l => l.EndsWith("Information: Endpoint"));
        Assert.False(Down.IsOpen);
        Assert.Contains("Error: Connection refused", Down.Log);

        s_Extension.Shutdown();
        Assert.False(Up.IsOpen);
    }

    [Fact]
    public async Task HomePageAddsEndpointsOncePerUrlAndRemovesThem()
    {
        string Url = Broker + "/home" + Guid.NewGuid();
        var Posted = await Call("POST", "/", $"Protocol=AMQP&EndpointUrl={Url}&Handle=h1&Protocol=AMQP&EndpointUrl={Url}2&Handle=h2");
        Assert.Equal((301, "back"), (Posted.Status, Posted.Location));
        await Call("POST", "/", $"Protocol=AMQP&EndpointUrl={Url}&Handle=again");
        Assert.Equal(new[] { "h1", "h2" }, Core.Instance.CFXEndpoints.Where(e => e.Url.StartsWith(Url)).Select(e => e.Handle));

        Assert.Equal(200, (await Call("DELETE", "/", "id=" + Endpoint("h1").Guid)).Status);
        Assert.Equal(404, (await Call("DELETE", "/", "id=gone")).Status);
        Assert.DoesNotContain(Core.Instance.CFXEndpoints, e => e.Handle == "h1");
    }

    [Fact]
    public async Task EndpointPageSavesSettingsAndMergesMessageTypesByName()
    {
        var Component = Load("""{"CFXEndpoints":[{"Guid":"ep1","Handle":"page"}]}""").Single();
        Assert.Equal(404, (await Call("GET", "/cfxendpoint", "id=")).Status);
        Assert.Equal(404, (await Call("GET", "/cfxendpoint", "id=unknown")).Status);

        const string Form = "Guid=ep1&Handle=renamed&Url=amqp://y&PublishChannels=/queue/p&PublishChannels=&SubscribeChannels=&MessageType=Work+Started&MessageType=";
        await Call("POST", "/cfxendpoint", Form + "&MessageType=Nonsense");
        var Kept = Component.Messages.Single();
        Kept.Properties.Subscriptions.Add(new MultiPlug.Base.Exchange.Subscription { Id = "kept" });
        await Call("POST", "/cfxendpoint", Form + "&MessageType=Work+Completed");

        Assert.Equal(("ep1", "renamed", "/queue/p", 0), (Component.Guid, Component.Handle, Component.PublishChannels.Single(), Component.SubscribeChannels.Length));
        Assert.Equal(new[] { "Work Started", "Work Completed" }, Component.Messages.Select(m => m.Properties.MessageTypeName));
        Assert.Same(Kept, Component.Messages[0]);
        Assert.Equal("kept", Kept.Properties.Subscriptions.Single().Id);
        Assert.Equal("ep1", Component.Messages[1].Properties.BackGuid);

        Assert.Equal(200, (await Call("DELETE", "/cfxendpoint", "EndpointId=ep1&MessagePublishId=" + Kept.Properties.Guid)).Status);
        Assert.Equal(404, (await Call("DELETE", "/cfxendpoint", "EndpointId=ep1&MessagePublishId=" + Kept.Properties.Guid)).Status);
        Assert.Equal("Work Completed", Component.Messages.Single().Properties.MessageTypeName);
    }

    [Fact]
    public async Task MessageTypePageAddsAndRemovesSubscriptions()
    {
        var Message = Load("""{"CFXEndpoints":[{"Guid":"ep2","Messages":[{"Properties":{"MessageTypeName":"Work Started"}}]}]}""").Single().Messages.Single().Properties;
        Assert.Equal(404, (await Call("GET", "/cfxmessagepublish", "id=unknown")).Status);

        await Call("POST", "/cfxmessagepublish", $"id={Message.Guid}&EventId=started&EventId=");
        var Subscription = Message.Subscriptions.Single();
        Assert.Equal("started", Subscription.Id);
        Assert.Equal(200, (await Call("DELETE", "/cfxmessagepublish", $"Id={Message.Guid}&sub={Subscription.Guid}")).Status);
        Assert.Equal(404, (await Call("DELETE", "/cfxmessagepublish", $"Id={Message.Guid}&sub={Subscription.Guid}")).Status);
        Assert.Empty(Message.Subscriptions);
    }

    [Fact]
    public async Task EachPageRendersItsTemplate()
    {
        var Message = Load("""{"CFXEndpoints":[{"Guid":"ep3","Handle":"shown","PublishChannels":["/queue/shown"], "Messages":[{"Properties":{"Guid":"m3","MessageTypeName":"Fault Occurred","Subscriptions":[{"Guid":"s3","Id":"fault"}]}}]}]}""").Single().Messages.Single();

        Assert.Contains("cfxendpoint?id=ep3\">shown</a>", (await Call("GET", "/")).Body);
        Assert.Contains("value=\"/queue/shown\"", (await Call("GET", "/cfxendpoint", "id=ep3")).Body);
        string Page = (await Call("GET", "/cfxmessagepublish", "id=m3")).Body;
        Assert.Contains("<h1>Fault Occurred</h1>", Page);
        Assert.Contains("<td>fault</td>", Page);
        Assert.Contains("href=\"about\"", (await Call("GET", "/about")).Body);
    }

    public class Node { public Node Parent { get; set; } }

    [Fact]
    public void MessageTypeIsDescribedWithNestedClassesAndEnumMembers()
    {
        var Properties = new CFXMessagePublishProperties { MessageType = typeof(CFX.ResourcePerformance.FaultOccurred) };
        Assert.Equal(new[] { "Fault Occurred", "Fault", "FaultSeverity" }, Properties.MessageTypeProperties.Select(p => p.Name));
        Assert.Contains(Properties.MessageTypeProperties[2].Types, c => c.Name == "Major" && c.Type == "2");
        // A type that refers back to itself is described once, and the walk ends.
        var Cyclic = Task.Run(() => new CFXMessagePublishProperties { MessageType = typeof(Node) }.MessageTypeProperties);
        Assert.True(Cyclic.Wait(5000));
        Assert.Equal(new[] { "Node" }, Cyclic.Result.Select(p => p.Name));

        Assert.Equal("Work Started", MessageTypes.AddSpacesToSentence("WorkStarted", true));
        Assert.Equal("CFX Message", MessageTypes.AddSpacesToSentence("CFXMessage", true));
        Assert.Equal("C F X Message", MessageTypes.AddSpacesToSentence("CFXMessage", false));
    }

    [Fact]
    public void AMessageOnASubscribeChannelLandsInTheLog()
    {
        string Channel = Queue();
        var Component = Load($$"""{"CFXEndpoints":[{"Guid":"rx","Url":"{{Broker}}","Username":"guest","Password":"guest","SubscribeChannels":["{{Channel}}"]}]}""").Single();
        s_Extension.Start();
        var Connection = new Connection(new Address("amqp://guest:guest@127.0.0.1:5672"));
        new SenderLink(new Session(Connection), "test", Channel).Send(new Message("hello from another client"));
        Connection.Close();

        SpinWait.SpinUntil(() => Component.Log.Contains("hello from another client"), 5000);
        s_Extension.Shutdown();
        Assert.Contains("Information: hello from another client", Component.Log);
    }

    [Fact]
    public async Task AnEventPublishesItsMessageAndABadValueSendsNothing()
    {
        string Channel = Queue();
        var Message = Load($$$"""{"CFXEndpoints":[{"Guid":"tx","Handle":"line","Url":"{{{Broker}}}","Username":"guest","Password":"guest","PublishChannels":["{{{Channel}}}"], "Messages":[{"Properties":{"MessageTypeName":"Work Completed","Subscriptions":[{"Guid":"s","Id":"{{{Channel}}}"}]}}]}]}""").Single().Messages.Single();
        s_Extension.Start();
        // One subscription came with the saved data, the other is added while running.
        await Call("POST", "/cfxmessagepublish", $"id={Message.Properties.Guid}&EventId=bad");
        var Connection = new Connection(new Address("amqp://guest:guest@127.0.0.1:5672"));
        var Receiver = new ReceiverLink(new Session(Connection), "test", Channel);

        await Call("POST", "/event", $"id={Channel}&TransactionID=0f8fad5b-d9cb-469f-a165-70867728950e&Result=failed");
        await Call("POST", "/event", "id=bad&Result=unknown");
        var Received = JsonDocument.Parse((string)Receiver.Receive(TimeSpan.FromSeconds(5)).Body).RootElement;
        var Nothing = Receiver.Receive(TimeSpan.FromSeconds(1));
        Connection.Close();
        s_Extension.Shutdown();

        Assert.Equal(("CFX.Production.WorkCompleted", "line"), (Received.GetProperty("MessageName").GetString(), Received.GetProperty("Source").GetString()));
        Assert.Equal("0f8fad5b-d9cb-469f-a165-70867728950e", Received.GetProperty("MessageBody").GetProperty("TransactionID").GetString());
        Assert.Equal("Failed", Received.GetProperty("MessageBody").GetProperty("Result").GetString());
        Assert.Null(Nothing);
        Assert.Contains("Error: Requested value 'unknown' was not found.", Endpoint("line").Log);
    }
}
