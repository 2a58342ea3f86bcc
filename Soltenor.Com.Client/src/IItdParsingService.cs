/*
 * Declares the six operations of a parsing service, each taking one request message and returning
 * one response message. SetTarget, Save, Close and CheckInstalled reply with None; Close and
 * CheckInstalled also take None as their request.
 */
namespace Soltenor.Com.Client {
  public interface IItdParsingService {
    global::Soltenor.Com.Client.ParseResponse Parse(global::Soltenor.Com.Client.FileOperationRequest fileOperationRequest);
    global::Soltenor.Com.Client.TuResponse GetTu(global::Soltenor.Com.Client.TuRequest tuRequest);
    global::Soltenor.Com.Client.None SetTarget(global::Soltenor.Com.Client.SetTargetRequest setTargetRequest);
    global::Soltenor.Com.Client.None Save(global::Soltenor.Com.Client.FileOperationRequest fileOperationRequest);
    global::Soltenor.Com.Client.None Close(global::Soltenor.Com.Client.None none);
    global::Soltenor.Com.Client.None CheckInstalled(global::Soltenor.Com.Client.None none);
  }
}
