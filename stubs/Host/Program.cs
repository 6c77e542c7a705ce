// Stand-in for the host program: loads the extension and its saved data, starts it, serves its pages on
// 127.0.0.1 and saves its data after each change and on Ctrl+C. Arguments: [port] [data file].
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using MultiPlug.Ext.CFX.Models.Load;

namespace Host
{
    public static class Program
    {
        public static async Task Main(string[] theArgs)
        {
            int Port = theArgs.Length > 0 ? int.Parse(theArgs[0]) : 8080;
            string DataFile = theArgs.Length > 1 ? theArgs[1] : "cfx.json";

            var Extension = new MultiPlug.Ext.CFX.CFX();
            if (File.Exists(DataFile))
            {
                Extension.Load(JsonSerializer.Deserialize<Root>(File.ReadAllText(DataFile), Server.Json));
            }
            var Pages = new Server(Extension);
            Extension.Start();
            void Save() => File.WriteAllText(DataFile, JsonSerializer.Serialize(Extension.Save(), Server.Json));

            var Stop = new TaskCompletionSource();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; Stop.TrySetResult(); };
            var Listener = new HttpListener();
            Listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
            Listener.Start();
            Console.WriteLine($"Serving http://127.0.0.1:{Port}/ ; Ctrl+C saves to {DataFile} and stops");

            while (true)
            {
                var Next = Listener.GetContextAsync();
                if (await Task.WhenAny(Next, Stop.Task) == Stop.Task)
                {
                    break;
                }

                var Request = Next.Result.Request;
                var Reply = Next.Result.Response;
                var Fields = HttpUtility.ParseQueryString(Request.Url.Query);
                Fields.Add(HttpUtility.ParseQueryString(new StreamReader(Request.InputStream).ReadToEnd()));
                try
                {
                    var (Status, Location, Body) = await Pages.Handle(Request.HttpMethod, Request.Url.AbsolutePath, Fields, Request.Headers["Referer"]);
                    if (Request.HttpMethod != "GET")
                    {
                        Save();
                    }
                    Reply.StatusCode = Status;
                    Reply.RedirectLocation = Location;
                    Reply.ContentType = "text/html; charset=utf-8";
                    Reply.Close(Encoding.UTF8.GetBytes(Body), false);
                }
                catch (Exception theException)
                {
                    Reply.StatusCode = 500;
                    Reply.Close(Encoding.UTF8.GetBytes(theException.ToString()), false);
                }
            }

            Extension.Shutdown();
            Save();
        }
    }
}
