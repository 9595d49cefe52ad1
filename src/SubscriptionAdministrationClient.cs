namespace DALTELIX.WSEventing {
    using System;
    using System.Diagnostics;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class SubscriptionAdministrationClient : System.ServiceModel.ClientBase<MinoTia.WSEventing.Subscriptions.ISubscriptionAdministration>, MinoTia.WSEventing.Subscriptions.ISubscriptionAdministration, System.IDisposable {
        SubscriptionAdministrationClient _instance;
        string _endpointConfigurationName;
        string _remoteAddress;
        System.ServiceModel.EndpointAddress _endpointAddress;
        System.ServiceModel.Channels.Binding _binding;

        bool CheckProxyInstance()
        {
            try
                {
                    if (_instance == null)
                        return false;

                    if (_instance.State == System.ServiceModel.CommunicationState.Faulted)
                        return false;

                    if (_instance.State == System.ServiceModel.CommunicationState.Closed)
                        return false;

                    if (_instance.State == System.ServiceModel.CommunicationState.Closing)
                        return false;
                    
                    return true;
                }
                catch
                {
                    return false;
                }
        }

        void InitProxyInstance()
        {
                try
                {
                    if (_instance != null) 
                        if (_instance.State != System.ServiceModel.CommunicationState.Faulted)
                            _instance.Close();
                        else
                            _instance.Abort();
                }
                catch
                {

                }

                if (_binding != null)
                    _instance = new SubscriptionAdministrationClient(_binding, _endpointAddress);
                else if (_endpointAddress != null)
                    _instance = new SubscriptionAdministrationClient(_endpointConfigurationName, _endpointAddress);
                else if (_remoteAddress != null)
                    _instance = new SubscriptionAdministrationClient(_endpointConfigurationName, _remoteAddress);
                else if (_endpointConfigurationName != null)
                    _instance = new SubscriptionAdministrationClient(_endpointConfigurationName);
                else
                    _instance = new SubscriptionAdministrationClient();
        }

        bool CheckThrownException(Exception e)
        {
            if (e is System.ServiceModel.Security.MessageSecurityException)
                return true;

            if (e is System.ServiceModel.FaultException)
                return false;

            if (e is System.ServiceModel.CommunicationException)
                return true;

            if (e is System.TimeoutException)
                return true;

            return false;
        }
        void System.IDisposable.Dispose()
        {
            this.Close();
        }

        public new void Close()
        {
            try
            {
                if (_instance != null) ((System.ServiceModel.ClientBase<MinoTia.WSEventing.Subscriptions.ISubscriptionAdministration>)_instance).Close();
                if (_instance != this)
                    base.Close();
            }
            catch 
            {
            }
        }
        public new void Abort()
        {
            try
            {
                if (_instance != null) ((System.ServiceModel.ClientBase<MinoTia.WSEventing.Subscriptions.ISubscriptionAdministration>)_instance).Abort();
                if (_instance != this)
                    base.Abort();
            }
            catch
            {
            }
        }

        public SubscriptionAdministrationClient()
        {
            _instance = this;
        }
        
        public SubscriptionAdministrationClient(string endpointConfigurationName) : 
                base(endpointConfigurationName)
        {
            _instance = this;
            _endpointConfigurationName = endpointConfigurationName;
        }
        
        public SubscriptionAdministrationClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
            _instance = this;
            _endpointConfigurationName = endpointConfigurationName;
			_remoteAddress = remoteAddress;
        }
        
        public SubscriptionAdministrationClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress)
        {
            _instance = this;
            _endpointConfigurationName = endpointConfigurationName;
			_endpointAddress = remoteAddress;
        }
        
        public SubscriptionAdministrationClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress)
        {
            _instance = this;
					_binding = binding;
					_endpointAddress = remoteAddress;
        }
        
        public string Subscribe(MinoTia.WSEventing.Common.Subscription subscription)
        {
            if (!CheckProxyInstance()) InitProxyInstance();
            try
            {
                return this._instance.Channel.Subscribe(subscription);
            }
            catch (Exception e)
            {
                if (!CheckThrownException(e)) throw;
                InitProxyInstance();
                return this._instance.Channel.Subscribe(subscription);
            }
        }
        
        public void ModifySubscription(string id, MinoTia.WSEventing.Common.Subscription subscription)
        {
            if (!CheckProxyInstance()) InitProxyInstance();
            try
            {
                     this._instance.Channel.ModifySubscription(id, subscription);
            }
            catch (Exception e)
            {
                if (!CheckThrownException(e)) throw;
                InitProxyInstance();
                      this._instance.Channel.ModifySubscription(id, subscription);
            }
        }
        
        public void Unsubscribe(string id)
        {
            if (!CheckProxyInstance()) InitProxyInstance();
            try
            {
                this._instance.Channel.Unsubscribe(id);
            }
            catch (Exception e)
            {
                if (!CheckThrownException(e)) throw;
                InitProxyInstance();
                this._instance.Channel.Unsubscribe(id);
            }
        }
        
        public System.Collections.Generic.IList<MinoTia.WSEventing.Common.Subscription> ListSubscriptions()
        {
            if (!CheckProxyInstance()) InitProxyInstance();
            try
            {
                return this._instance.Channel.ListSubscriptions();
            }
            catch (Exception e)
            {
                if (!CheckThrownException(e)) throw;
                InitProxyInstance();
                return this._instance.Channel.ListSubscriptions();
            }
        }
    }
}
