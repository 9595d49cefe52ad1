using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.Xml;
using System.Xml.XPath;

namespace MinoTia.WSEventing.Common
{
    /// <summary>
    /// A WS-Eventing subscription as the administration service keeps it. The filter and the
    /// addresses travel as plain data members, from which the WCF objects are rebuilt.
    /// </summary>
    [DataContract]
    public class Subscription
    {
        [DataMember] public DateTime Expires { get; set; }
        [DataMember] public Delivery Delivery { get; set; }
        [DataMember] public SubscriptionManager Manager { get; set; }
        [DataMember] private string filterXPath;
        [DataMember] private Dictionary<string, string> filterNamespaces;

        public XPathMessageFilter Filter
        {
            get
            {
                if (filterXPath == null) return null;
                XmlNamespaceManager namespaces = new XmlNamespaceManager(new NameTable());
                foreach (KeyValuePair<string, string> binding in filterNamespaces)
                    namespaces.AddNamespace(binding.Key, binding.Value);
                return new XPathMessageFilter(filterXPath, namespaces);
            }
            set
            {
                // An XPath that does not compile against its namespaces is refused when it is set.
                if (value != null) XPathExpression.Compile(value.XPath, value.Namespaces);
                filterXPath = value == null ? null : value.XPath;
                filterNamespaces = value == null ? null : new Dictionary<string, string>(value.Namespaces.GetNamespacesInScope(XmlNamespaceScope.Local));
            }
        }
    }

    [DataContract]
    public class Delivery
    {
        [DataMember] public string DeliveryMode { get; set; }
        [DataMember] private string notifyTo;

        public EndpointAddress NotifyTo
        {
            get { return notifyTo == null ? null : new EndpointAddress(notifyTo); }
            set { notifyTo = value == null ? null : value.Uri.OriginalString; }
        }
    }

    [DataContract]
    public class SubscriptionManager
    {
        [DataMember] public Identifier Identifier { get; set; }
        [DataMember] private string endpointAddress;

        public EndpointAddress EndpointAddress
        {
            get { return endpointAddress == null ? null : new EndpointAddress(endpointAddress); }
            set { endpointAddress = value == null ? null : value.Uri.OriginalString; }
        }
    }

    /// <summary>The identifier the service gives a subscription.</summary>
    [DataContract]
    public class Identifier
    {
        [DataMember] public Guid Value { get; set; }
    }
}
