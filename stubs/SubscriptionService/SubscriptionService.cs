// Stand-in for the subscription administration service, the product's server, which is not to
// be had here. `mono SubscriptionService.exe <port> <name>...` hosts ISubscriptionAdministration at
// http://localhost:<port>/<name> for each name, with basicHttpBinding, each name keeping its own
// subscriptions in memory, and prints one line a call.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using MinoTia.WSEventing.Common;
using MinoTia.WSEventing.Subscriptions;

namespace SubscriptionService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true, UseSynchronizationContext = false)]
    public class SubscriptionStore : ISubscriptionAdministration
    {
        private readonly string name;
        public readonly List<Subscription> Subscriptions = new List<Subscription>();

        public SubscriptionStore(string name)
        {
            this.name = name;
        }

        public string Subscribe(Subscription subscription)
        {
            subscription.Manager.Identifier = new Identifier { Value = Guid.NewGuid() };
            Subscriptions.Add(subscription);
            return Log("Subscribe", subscription.Manager.Identifier.Value.ToString());
        }

        public void ModifySubscription(string id, Subscription subscription)
        {
            Subscription stored = Find(id);
            stored.Expires = subscription.Expires;
            stored.Delivery = subscription.Delivery;
            stored.Filter = subscription.Filter;
            Log("ModifySubscription", id);
        }

        public void Unsubscribe(string id)
        {
            Subscriptions.Remove(Find(id));
            Log("Unsubscribe", id);
        }

        public IList<Subscription> ListSubscriptions()
        {
            Log("ListSubscriptions", Subscriptions.Count + " subscriptions");
            return Subscriptions;
        }

        private Subscription Find(string id)
        {
            Subscription found = Subscriptions.Find(s => s.Manager.Identifier.Value.ToString() == id);
            if (found == null) throw new FaultException("There is no subscription " + id + " on " + name + ".");
            return found;
        }

        private string Log(string call, string text)
        {
            Console.WriteLine("{0} {1} {2}", name, call, text);
            return text;
        }

        /// <summary>Opens one host a name; the stores are returned by name.</summary>
        public static Dictionary<string, SubscriptionStore> Start(int port, IEnumerable<string> names)
        {
            Dictionary<string, SubscriptionStore> stores = new Dictionary<string, SubscriptionStore>();
            foreach (string serviceName in names)
            {
                stores[serviceName] = new SubscriptionStore(serviceName);
                ServiceHost host = new ServiceHost(stores[serviceName], new Uri("http://localhost:" + port + "/" + serviceName));
                host.AddServiceEndpoint(typeof(ISubscriptionAdministration), new BasicHttpBinding(), "");
                host.Open();
            }
            return stores;
        }

        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]), args.Skip(1));
            Console.WriteLine("Listening on port {0}: {1}", args[0], string.Join(", ", args.Skip(1)));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
