/*
 * Contract of two calls, each mapping an EchoRequest to an EchoResponse.
 */
namespace Soltenor.Com.Shmeme
{
    public interface ITestService
    {
        EchoResponse Echo(EchoRequest echoRequest);

        EchoResponse Exception(EchoRequest echoRequest);
    }
}
