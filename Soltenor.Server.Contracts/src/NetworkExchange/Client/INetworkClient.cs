/*
 * Builds outgoing request envelopes from objects and reads typed results from response envelopes.
 */
using Soltenor.Server.Contracts.Messages;

namespace Soltenor.Server.Contracts.NetworkExchange.Client
{
    public interface INetworkClient
    {
        RequestMessage CreateRequest(object o); 

        T ReceiveResponse<T>(ResponseMessage message);
    }
}
