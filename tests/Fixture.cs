using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.Windows.Forms;
using System.Xml;
using Common;
using DALTELIX.WSEventing;
using MinoTia.WSEventing.Common;
using MmcHost;
using SubscriptionService;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The service stand-in, hosted in the test process on a free localhost port that the dll's
    /// config file is pointed at, and the snap-in in the host stand-in.
    /// </summary>
    public static class Fixture
    {
        public const string Dll = "MMC.WSEventing.dll";
        public static readonly string DllPath = Path.GetDirectoryName(typeof(TestSnapin).Assembly.Location);
        public static readonly int Port = FreePort();
        public static readonly Dictionary<string, SubscriptionStore> Stores = StartService();

        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static Dictionary<string, SubscriptionStore> StartService()
        {
            WindowsFormsSynchronizationContext.AutoInstall = false; // as in the host
            Util.SetConfigSetting("ServiceEndpointPort", Port.ToString(), DllPath, Dll);
            return SubscriptionStore.Start(Port, new[] { "ADT", "RLUS" });
        }

        /// <summary>A new snap-in in the host, on empty services, that loads its list anew.</summary>
        public static Host NewHost(StringWriter output)
        {
            foreach (SubscriptionStore store in Stores.Values) store.Subscriptions.Clear();
            UtilSubscription.ServiceEndpointServer = "localhost";
            UtilSubscription.ServiceName = "ADT";
            UtilSubscription.RefreshProxy();
            return new Host(typeof(TestSnapin).Assembly, output);
        }

        public static string Seed(string service, string notifyTo, string xpath = null)
        {
            Subscription subscription = new Subscription();
            subscription.Expires = new DateTime(2027, 1, 2);
            subscription.Delivery = new Delivery { NotifyTo = new EndpointAddress(notifyTo), DeliveryMode = "push" };
            subscription.Manager = new SubscriptionManager { EndpointAddress = new EndpointAddress("http://localhost:11111/aaa") };
            if (xpath != null)
            {
                XmlNamespaceManager namespaces = new XmlNamespaceManager(new NameTable());
                namespaces.AddNamespace("nsmgr", "urn:events");
                subscription.Filter = new XPathMessageFilter(xpath, namespaces);
            }
            return Stores[service].Subscribe(subscription);
        }

        public static IEnumerable<string> Ids(string service)
        {
            return Stores[service].Subscriptions.Select(s => s.Manager.Identifier.Value.ToString());
        }

        public static Control Field(Form form, string name)
        {
            return form.Controls.Find(name, true)[0];
        }

        public static void Click(Form form, string button)
        {
            ((Button)Field(form, button)).PerformClick();
        }
    }

    /// <summary>
    /// Answers the dialogs that a call opens, as a person would: each step runs, on a later timer
    /// tick, on the topmost visible form. Dispose fails when a step was never reached, and
    /// disposes the forms answered, as the host does.
    /// </summary>
    public sealed class Answers : IDisposable
    {
        private readonly Queue<Action<Form>> steps;
        private readonly List<Form> answered = new List<Form>();
        private Timer timer;

        public Answers(params Action<Form>[] steps)
        {
            this.steps = new Queue<Action<Form>>(steps);
            Next();
        }

        private void Next()
        {
            if (steps.Count == 0) return;
            Timer current = timer = new Timer { Interval = 100 };
            current.Tick += delegate
            {
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (form == null) return;
                current.Dispose();
                answered.Insert(0, form);
                Action<Form> step = steps.Dequeue();
                Next();
                step(form);
            };
            current.Start();
        }

        public void Dispose()
        {
            timer.Dispose();
            answered.Distinct().ToList().ForEach(form => form.Dispose());
            Assert.Empty(steps);
        }
    }
}
