/*
 * WCF service contract for administering WS-Eventing subscriptions: four operations exchange
 * Subscription data contracts, and the operations that change or delete a subscription pick it by
 * a string id.
 */
using System.Collections.Generic;
using System.ServiceModel;
using MinoTia.WSEventing.Common;

namespace MinoTia.WSEventing.Subscriptions
{
    /// <summary>The subscription administration service: lists, creates, changes and deletes subscriptions.</summary>
    [ServiceContract]
    public interface ISubscriptionAdministration
    {
        [OperationContract]
        string Subscribe(Subscription subscription);

        [OperationContract]
        void ModifySubscription(string id, Subscription subscription);

        [OperationContract]
        void Unsubscribe(string id);

        [OperationContract]
        IList<Subscription> ListSubscriptions();
    }
}
