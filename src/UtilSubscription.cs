/*
 * Holds, in static state, the connection settings of the subscription administration service, a
 * WCF client built from them and a local list of subscriptions fetched from it. The settings are
 * read from the DLL's own .config file when the type is first used, and each setter updates its
 * field and writes the value back to that file. A changed setting reaches the client only after
 * RefreshProxy, which rebuilds the client and empties the cache. The service calls run
 * synchronously on the caller's thread inside a DllConfig scope and report failures in a message
 * box instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Windows.Forms;
using MinoTia.WSEventing.Common;
using MinoTia.DllConfig;
using Common;

namespace DALTELIX.WSEventing
{
    internal class UtilSubscription
    {
        /// <summary>
        /// The config file name and every settings lookup below are keyed on this file name
        /// together with the folder of the running assembly.
        /// </summary>
        public const string DllFile = "MMC.WSEventing.dll";


        #region properties
        /// <summary>
        /// Returns the live list, not a copy, and RefreshProxy and LoadSubscriptions clear it in
        /// place, so callers holding it see those changes.
        /// </summary>
        public static List<Subscription> Subscriptions { get { return _subscriptions; } }
        private static List<Subscription> _subscriptions = new List<Subscription>();
        /// <summary>
        /// Set to true only after ListSubscriptions succeeds, and reset to false whenever the list
        /// is cleared.
        /// </summary>
        private static bool isCacheLoaded = false;
        /// <summary>
        /// Static initializers run in source order, so these settings are read before saClient is
        /// created further down.
        /// </summary>
        private static string serviceEndpointServer = Util.GetConfigSetting("ServiceEndpointServer", DllPath, DllFile);
        private static string serviceEndpointPort = Util.GetConfigSetting("ServiceEndpointPort", DllPath, DllFile);
        private static string stsServer = Util.GetConfigSetting("STSServer", DllPath, DllFile);
        private static string stsPort = Util.GetConfigSetting("STSPort", DllPath, DllFile);
        private static string serviceName = Util.GetConfigSetting("AdministeredService", DllPath, DllFile);
        private static string serviceNameList = Util.GetConfigSetting("AdministeredServiceList", DllPath, DllFile);
        private static string dnsIdentity = Util.GetConfigSetting("DNSIdentity", DllPath, DllFile);

        /// <summary>
        /// Yields MMC.WSEventing.dll.config, which is paired with DllPath whenever a DllConfig
        /// scope is opened.
        /// </summary>
        public static string ConfigFile { get { return DllFile + ".config"; } }
        public static string DllPath { get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); } }

        /// <summary>
        /// Builds a new client from the current field values. The binding comes from the endpoint
        /// configuration named RuntimeSubscriptionAdministration, while the address built here
        /// decides where the client connects.
        /// </summary>
        private static SubscriptionAdministrationClient loadSaClient()
        {
            // The ClientBase instance of the proxy we are going to build. The binding and the address of this client must match those of the service we are going to connect to.
            EndpointAddress address;

            using (DllConfig dllConfig = new DllConfig(UtilSubscription.DllPath, UtilSubscription.ConfigFile))
            {
                // Construct the address with or without the dns attribute. 
                // To add the dns attribute, a DNSIdentity element must be added 
                // to the dll's .config file
                address = string.IsNullOrEmpty(dnsIdentity) ?
                          new EndpointAddress(ServiceEndpoint) :
                          new EndpointAddress(new Uri(ServiceEndpoint), EndpointIdentity.CreateDnsIdentity(dnsIdentity), new AddressHeaderCollection());

                return new SubscriptionAdministrationClient("RuntimeSubscriptionAdministration", address);
            }
        }

        public static string ServiceEndpoint
        {
            get
            {
                return @"http://" + serviceEndpointServer + ":" + serviceEndpointPort + "/" + serviceName;
            }
        }
        public static string ServiceEndpointServer
        {
            get { return serviceEndpointServer; }
            set
            {
                // Null is ignored, while an empty string is accepted, stored and written to the
                // config file.
                if (value != null)
                {
                    serviceEndpointServer = value;
                    Util.SetConfigSetting("ServiceEndpointServer", value, DllPath, DllFile);
                }
            }
        }
        public static string ServiceEndpointPort
        {
            get { return serviceEndpointPort; }
            set
            {
                if (value != null)
                {
                    serviceEndpointPort = value;
                    Util.SetConfigSetting("ServiceEndpointPort", value, DllPath, DllFile);
                }
            }
        }
        public static string STSServer
        {
            get { return stsServer; }
            set
            {
                if (value != null)
                {
                    stsServer = value;
                    Util.SetConfigSetting("STSServer", value, DllPath, DllFile);
                }
            }
        }
        public static string STSPort
        {
            get { return stsPort; }
            set
            {
                if (value != null)
                {
                    stsPort = value;
                    Util.SetConfigSetting("STSPort", value, DllPath, DllFile);
                }
            }
        }
        public static string ServiceName
        {
            get { return serviceName; }
            set
            {
                if (value != null)
                {
                    serviceName = value;
                    Util.SetConfigSetting("AdministeredService", value, DllPath, DllFile);
                }
            }
        }
        public static string ServiceNameList
        {
            get { return serviceNameList; }
            set
            {
                if (value != null)
                {
                    serviceNameList = value;
                    Util.SetConfigSetting("AdministeredServiceList", value, DllPath, DllFile);
                }
            }
        }

        /// <summary>
        /// Declared after the setting fields so that loadSaClient, which runs during type
        /// initialization, sees them already read.
        /// </summary>
        private static SubscriptionAdministrationClient saClient = loadSaClient();

        /// <summary>
        /// Call this after changing endpoint settings, and the next LoadSubscriptions call then
        /// fills the cache from the new service.
        /// </summary>
        public static void RefreshProxy()
        {
            // Close the connection to target service at current endpoint
            try
            {
                // Close throws on a faulted channel, for instance after an earlier failed call, so
                // its errors are swallowed to let the rebuild go on.
                saClient.Close();
            }
            catch
            {/* Ignore */}

            // Define new target endpoint attributes (server, port, service) and attempt re-connection
            saClient = loadSaClient();

            // Reset local cache
            Subscriptions.Clear();
            isCacheLoaded = false;
        }

        public static bool IsCacheLoaded { get { return isCacheLoaded; } }

        #endregion

        #region Subscribe/Unsubscribe methods
        /// <summary>
        /// Loads the subscriptions from the service into the local cache
        /// </summary>
        public static void LoadSubscriptions()
        {
            // Callers should check IsCacheLoaded afterwards, because a failure is only shown in a
            // message box.
            using (DllConfig dllConfig = new DllConfig(UtilSubscription.DllPath, UtilSubscription.ConfigFile))
            {
                try
                {
                    // The list is cleared before the call, so a failed call leaves an empty cache
                    // marked unloaded.
                    Subscriptions.Clear();
                    isCacheLoaded = false;
                    Subscriptions.AddRange(saClient.ListSubscriptions());
                    isCacheLoaded = true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        /// <summary>
        /// Returns the identifier the service assigns, or null when the call fails after the error
        /// has been shown.
        /// </summary>
        public static string CreateSubscription(Subscription subscription)
        {
            string identifier = null;
            using (DllConfig dllConfig = new DllConfig(UtilSubscription.DllPath, UtilSubscription.ConfigFile))
            {
                try
                {
                    // Call some subscribe methods on the service, we are going to make synchronous call on the main UI thread
                    identifier = saClient.Subscribe(subscription);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            return identifier;
        }

        /// <summary>
        /// Returns true once the service accepts the change, and false after showing the error.
        /// </summary>
        public static bool UpdateSubscription(string identifier, Subscription subscription)
        {
            using (DllConfig dllConfig = new DllConfig(UtilSubscription.DllPath, UtilSubscription.ConfigFile))
            {
                try
                {
                    // here is where we call the service and perform our operation
                    saClient.ModifySubscription(identifier, subscription);
                    return true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            return false;
        }

        /// <summary>
        /// Removes the subscription on the service only and leaves the local Subscriptions list
        /// unchanged, so the list must be reloaded to reflect the removal.
        /// </summary>
        public static bool DeleteSubscription(string identifier)
        {
            using (DllConfig dllConfig = new DllConfig(UtilSubscription.DllPath, UtilSubscription.ConfigFile))
            {
                try
                {
                    saClient.Unsubscribe(identifier);
                    return true;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            return false;
        }
        #endregion
    }
}
