/*
 * Protocol Buffers RPC plumbing for the spelling service, routing calls by method name.
 * WordSpellingService is a client proxy that turns each interface call into a named CallMethod on
 * an IRpcDispatch. Dispatch maps those names onto a real IWordSpellingService. ServerStub first
 * parses raw request bytes into the matching message type and then hands them to a dispatch. A
 * server call thus flows ServerStub to Dispatch to implementation, so the names "CheckWord",
 * "GetSuggestions", "Start", "Stop" and "Close" must match across the proxy and both switches.
 */
namespace Soltenor.Com.Host {
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CLSCompliant(false)]
  public class WordSpellingService : global::Soltenor.Com.Host.IWordSpellingService, global::Google.ProtocolBuffers.IRpcDispatch, global::System.IDisposable {
    /// <summary>
    /// True only if disposal was requested and the dispatch implements IDisposable, so Dispose
    /// never casts an object that is not disposable.
    /// </summary>
    private readonly bool dispose;
    private readonly global::Google.ProtocolBuffers.IRpcDispatch dispatch;
    public WordSpellingService(global::Google.ProtocolBuffers.IRpcDispatch dispatch) : this(dispatch, true) {
    }
    public WordSpellingService(global::Google.ProtocolBuffers.IRpcDispatch dispatch, bool dispose) {
      // The field is assigned first and the same value is then checked, so a null dispatch throws
      // from the constructor.
      global::Google.ProtocolBuffers.ThrowHelper.ThrowIfNull(this.dispatch = dispatch, "dispatch");
      this.dispose = dispose && dispatch is global::System.IDisposable;
    }
    public void Dispose() {
      if (dispose) {
        ((global::System.IDisposable) dispatch).Dispose();
      }
    }
    /// <summary>
    /// Explicit pass-through, so this proxy can itself serve as a dispatch in front of another one.
    /// </summary>
    TMessage global::Google.ProtocolBuffers.IRpcDispatch.CallMethod<TMessage, TBuilder>(string method, global::Google.ProtocolBuffers.IMessageLite request, global::Google.ProtocolBuffers.IBuilderLite<TMessage, TBuilder> response) {
      return dispatch.CallMethod(method, request, response);
    }
    public global::Soltenor.Com.Host.CheckResponse CheckWord(global::Soltenor.Com.Host.CheckRequest checkRequest) {
      // The fresh CheckResponse builder tells the dispatch which message type to build the reply
      // as.
      return dispatch.CallMethod("CheckWord", checkRequest, global::Soltenor.Com.Host.CheckResponse.CreateBuilder());
    }
    public global::Soltenor.Com.Host.CheckResponse GetSuggestions(global::Soltenor.Com.Host.CheckRequest checkRequest) {
      return dispatch.CallMethod("GetSuggestions", checkRequest, global::Soltenor.Com.Host.CheckResponse.CreateBuilder());
    }
    public global::Soltenor.Com.Host.StartResponse Start(global::Soltenor.Com.Host.None none) {
      return dispatch.CallMethod("Start", none, global::Soltenor.Com.Host.StartResponse.CreateBuilder());
    }
    public global::Soltenor.Com.Host.None Stop(global::Soltenor.Com.Host.None none) {
      return dispatch.CallMethod("Stop", none, global::Soltenor.Com.Host.None.CreateBuilder());
    }
    public global::Soltenor.Com.Host.None Close(global::Soltenor.Com.Host.None none) {
      return dispatch.CallMethod("Close", none, global::Soltenor.Com.Host.None.CreateBuilder());
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CLSCompliant(false)]
    public class Dispatch : global::Google.ProtocolBuffers.IRpcDispatch, global::System.IDisposable {
      private readonly bool dispose;
      /// <summary>
      /// The service that does the work; it is disposed with this object only when the dispose flag
      /// holds.
      /// </summary>
      private readonly global::Soltenor.Com.Host.IWordSpellingService implementation;
      public Dispatch(global::Soltenor.Com.Host.IWordSpellingService implementation) : this(implementation, true) {
      }
      public Dispatch(global::Soltenor.Com.Host.IWordSpellingService implementation, bool dispose) {
        global::Google.ProtocolBuffers.ThrowHelper.ThrowIfNull(this.implementation = implementation, "implementation");
        this.dispose = dispose && implementation is global::System.IDisposable;
      }
      public void Dispose() {
        if (dispose) {
          ((global::System.IDisposable) implementation).Dispose();
        }
      }
      /// <summary>
      /// Each name fixes the cast applied to request, so a request of another message type throws
      /// InvalidCastException. The implementation's result is merged into the caller's builder, and
      /// building it returns the reply as TMessage.
      /// </summary>
      public TMessage CallMethod<TMessage, TBuilder>(string methodName, global::Google.ProtocolBuffers.IMessageLite request, global::Google.ProtocolBuffers.IBuilderLite<TMessage, TBuilder> response)
          where TMessage : global::Google.ProtocolBuffers.IMessageLite<TMessage, TBuilder>
          where TBuilder : global::Google.ProtocolBuffers.IBuilderLite<TMessage, TBuilder> {
        switch (methodName) {
          case "CheckWord": {
            return response.MergeFrom(implementation.CheckWord(((global::Soltenor.Com.Host.CheckRequest) request))).Build();
          }
          case "GetSuggestions": {
            return response.MergeFrom(implementation.GetSuggestions(((global::Soltenor.Com.Host.CheckRequest) request))).Build();
          }
          case "Start": {
            return response.MergeFrom(implementation.Start(((global::Soltenor.Com.Host.None) request))).Build();
          }
          case "Stop": {
            return response.MergeFrom(implementation.Stop(((global::Soltenor.Com.Host.None) request))).Build();
          }
          case "Close": {
            return response.MergeFrom(implementation.Close(((global::Soltenor.Com.Host.None) request))).Build();
          }
          default: {
            // Names not in the switch throw a missing-method error for IWordSpellingService.
            throw global::Google.ProtocolBuffers.ThrowHelper.CreateMissingMethod(typeof(global::Soltenor.Com.Host.IWordSpellingService), methodName);
          }
        }
      }
    }
    /// <summary>
    /// Server-side entry point that receives a method name and a serialized request.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CLSCompliant(false)]
    public class ServerStub : global::Google.ProtocolBuffers.IRpcServerStub, global::System.IDisposable {
      private readonly bool dispose;
      private readonly global::Google.ProtocolBuffers.IRpcDispatch implementation;
      public ServerStub(global::Soltenor.Com.Host.IWordSpellingService implementation) : this(implementation, true) {
      }
      /// <summary>
      /// Wraps the service in a Dispatch with the same flag. Dispatch is IDisposable, so disposing
      /// this stub reaches the service when both flags hold.
      /// </summary>
      public ServerStub(global::Soltenor.Com.Host.IWordSpellingService implementation, bool dispose) : this(new Dispatch(implementation, dispose), dispose) {
      }
      public ServerStub(global::Google.ProtocolBuffers.IRpcDispatch implementation) : this(implementation, true) {
      }
      public ServerStub(global::Google.ProtocolBuffers.IRpcDispatch implementation, bool dispose) {
        global::Google.ProtocolBuffers.ThrowHelper.ThrowIfNull(this.implementation = implementation, "implementation");
        this.dispose = dispose && implementation is global::System.IDisposable;
      }
      public void Dispose() {
        if (dispose) {
          ((global::System.IDisposable) implementation).Dispose();
        }
      }
      /// <summary>
      /// Picks the request parser and response builder by name; the stream must hold a serialized
      /// message of that request type.
      /// </summary>
      public global::Google.ProtocolBuffers.IMessageLite CallMethod(string methodName, global::Google.ProtocolBuffers.ICodedInputStream input, global::Google.ProtocolBuffers.ExtensionRegistry registry) {
        switch (methodName) {
          case "CheckWord": {
            return implementation.CallMethod(methodName, global::Soltenor.Com.Host.CheckRequest.ParseFrom(input, registry), global::Soltenor.Com.Host.CheckResponse.CreateBuilder());
          }
          case "GetSuggestions": {
            return implementation.CallMethod(methodName, global::Soltenor.Com.Host.CheckRequest.ParseFrom(input, registry), global::Soltenor.Com.Host.CheckResponse.CreateBuilder());
          }
          case "Start": {
            // Start, Stop and Close take the empty None message; Start answers with StartResponse
            // and the others with None.
            return implementation.CallMethod(methodName, global::Soltenor.Com.Host.None.ParseFrom(input, registry), global::Soltenor.Com.Host.StartResponse.CreateBuilder());
          }
          case "Stop": {
            return implementation.CallMethod(methodName, global::Soltenor.Com.Host.None.ParseFrom(input, registry), global::Soltenor.Com.Host.None.CreateBuilder());
          }
          case "Close": {
            return implementation.CallMethod(methodName, global::Soltenor.Com.Host.None.ParseFrom(input, registry), global::Soltenor.Com.Host.None.CreateBuilder());
          }
          default: {
            // Unknown names are rejected before any input is read.
            throw global::Google.ProtocolBuffers.ThrowHelper.CreateMissingMethod(typeof(global::Soltenor.Com.Host.IWordSpellingService), methodName);
          }
        }
      }
    }
  }
}
