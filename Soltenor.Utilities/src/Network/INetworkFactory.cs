/*
 * Creates network manager instances, each of which is disposable.
 */
namespace Soltenor.Utilities.Network
{
    public interface INetworkFactory
    {
        INetworkManager Create();
    }
}
