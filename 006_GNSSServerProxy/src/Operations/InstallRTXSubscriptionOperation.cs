/*
 * Server operation that carries the RTX subscription key to install. The parameterless constructor
 * leaves the key null.
 */
namespace GNSSServerProxy.Operations
{
    public class InstallRTXSubscriptionOperation : IServerOperation
    {
        public InstallRTXSubscriptionOperation()
        {
        }

        public InstallRTXSubscriptionOperation(string subscriptionKey)
        {
            this.SubscriptionKey = subscriptionKey;
        }

        public string SubscriptionKey { get; set; }
    }
}
