/*
 * States whether the connection is idle or receiving data; idle is 0.
 */
namespace GNSSServerProxy.ActiveGNSS
{
    public enum ConnectionStatus
    {
        ConnectionStatus_Idle, 
        ConnectionStatus_ReceivingData
    }
}
