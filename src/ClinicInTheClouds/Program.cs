// Stand-in for the SignalR host: runs the calls read from standard input and prints what they send.
using System;
using System.Linq;
using System.Security.Principal;
using System.Threading.Tasks;
using ClinicInTheClouds.Hubs;
using Microsoft.AspNet.SignalR;
using Microsoft.AspNet.SignalR.Hubs;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ClinicInTheClouds
{
    public class Program : IConnection
    {
        public string DefaultSignal => null;

        public Task Send(ConnectionMessage message)
        {
            // Writes one line per send: the signal, the excluded signals joined by commas, then
            // the message value serialized as JSON.
            Console.WriteLine(message.Signal + " " + string.Join(",", message.ExcludedSignals) + " " + JsonConvert.SerializeObject(message.Value));
            // Returns an already completed task, so the Wait in Main returns once this line is
            // printed.
            return Task.FromResult(0);
        }

        public static void Main()
        {
            var connection = new Program();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // The limit of 4 keeps any spaces inside the JSON, e.g. "u1 c1 Send [\"hi
                // there\"]" splits into "u1", "c1", "Send" and "[\"hi there\"]".
                string[] call = line.Split(new[] { ' ' }, 4);
                // A fresh hub is built for each input line, yet every hub sends through this one
                // Program instance, so whatever any of them sends to clients or groups is printed.
                var hub = new ChatHub
                {
                    Context = new CallerContext(call[0], call[1]),
                    Clients = new HubConnectionContext((IHubPipelineInvoker)GlobalHost.HubPipeline, connection, "ChatHub", call[1], new StateChangeTracker()),
                    Groups = new GroupManager(connection, "hg-ChatHub")
                };
                // An unknown method name gives null, and the Invoke below then throws, ending the
                // loop.
                var method = typeof(ChatHub).GetMethod(call[2]);
                // Each parameter takes the array element at its position, converted to its
                // declared type; an array shorter than the parameter list throws.
                JArray arguments = JArray.Parse(call[3]);
                (method.Invoke(hub, method.GetParameters().Select(parameter => arguments[parameter.Position].ToObject(parameter.ParameterType)).ToArray()) as Task)?.Wait();
            }
        }

        /// <summary>
        /// Supplies the hub with a principal named by the input's first field, with no roles, and
        /// the connection ID from its second field.
        /// </summary>
        class CallerContext : HubCallerContext
        {
            public CallerContext(string userName, string connectionId)
            {
                User = new GenericPrincipal(new GenericIdentity(userName), null);
                ConnectionId = connectionId;
            }

            public override IPrincipal User { get; }

            public override string ConnectionId { get; }
        }
    }
}
