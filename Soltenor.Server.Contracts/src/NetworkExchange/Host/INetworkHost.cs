/*
 * Reads typed requests from incoming envelopes and wraps reply objects into response envelopes.
 */
using Soltenor.Server.Contracts.Messages;

namespace Soltenor.Server.Contracts.NetworkExchange.Host
{
    public interface INetworkHost
    {
        ResponseMessage CreateResponse(object o); 

        T ReceiveRequest<T>(RequestMessage message);
    }
}
