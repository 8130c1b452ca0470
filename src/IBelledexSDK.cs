/*
 * Callback target that receives the result of an AR bridge availability check.
 */
namespace Belledex
{
    internal interface IBelledexSDK
    {
        void OnArBridgeEnabledCheckFinished(ArBridgeAvailability arBridgeAvailability);
    }
}
