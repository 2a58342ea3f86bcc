/*
 * Carries a five-call spelling service over Google.ProtocolBuffers RPC dispatch. On the client
 * side, WordSpellingService sends each call by method name through an IRpcDispatch. On the server
 * side, ServerStub parses the request bytes for the named method and passes the typed message to a
 * dispatch, normally Dispatch. Dispatch calls the IWordSpellingService implementation and copies
 * its result into the response builder. The method-name strings must match across the client stubs
 * and both server switches. Each wrapper disposes what it wraps only when asked to and when that
 * object is IDisposable.
 */
#pragma warning disable 1591, 0612
#region Designer generated code

using pb = global::Google.ProtocolBuffers;
using scg = global::System.Collections.Generic;
namespace Soltenor.Com.Client {
  #region Services
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CLSCompliant(false)]
  public class WordSpellingService : IWordSpellingService, global::Google.ProtocolBuffers.IRpcDispatch, global::System.IDisposable {
    /// <summary>
    /// True only when the caller asked for disposal and the dispatch implements IDisposable, so
    /// Dispose never casts a non-disposable object.
    /// </summary>
    private readonly bool dispose;
    private readonly global::Google.ProtocolBuffers.IRpcDispatch dispatch;

    public WordSpellingService(global::Google.ProtocolBuffers.IRpcDispatch dispatch) :
      this(dispatch, true) {
    }

    public WordSpellingService(global::Google.ProtocolBuffers.IRpcDispatch dispatch, bool dispose) {
      // The field is assigned inside the argument, so it is set before ThrowIfNull checks it, and
      // a null dispatch is rejected here.
      pb::ThrowHelper.ThrowIfNull(this.dispatch = dispatch, "dispatch");
      // Example: passing true with a dispatch that is not IDisposable stores false, and Dispose
      // then does nothing.
      this.dispose = dispose && dispatch is global::System.IDisposable;
    }

    #region Dispose
    public void Dispose() { 
      if (dispose) {
        ((global::System.IDisposable) dispatch).Dispose();
      }
    }
    #endregion

    #region Client IRpcDispatch.CallMethod
    /// <summary>
    /// Implemented explicitly, so the client can itself serve as an IRpcDispatch for another
    /// wrapper, passing each call straight to the inner dispatch.
    /// </summary>
    TMessage global::Google.ProtocolBuffers.IRpcDispatch.CallMethod<TMessage, TBuilder>(string method, global::Google.ProtocolBuffers.IMessageLite request, global::Google.ProtocolBuffers.IBuilderLite<TMessage, TBuilder> response) {
      return dispatch.CallMethod(method, request, response);
    }
    #endregion

    #region Client Rpc stubs
    public CheckResponse GetSuggestions(CheckRequest checkRequest) { 
      // The string must equal a case label in Dispatch and ServerStub, or the server side throws a
      // missing-method error. The fresh builder fixes the response type.
      return dispatch.CallMethod("GetSuggestions", checkRequest, CheckResponse.CreateBuilder());
     }

    public CheckResponse CheckWord(CheckRequest checkRequest) { 
      return dispatch.CallMethod("CheckWord", checkRequest, CheckResponse.CreateBuilder());
     }

    /// <summary>
    /// Start, Stop and Close all take a None message. Only Start returns a distinct response type.
    /// </summary>
    public StartResponse Start(None none) { 
      return dispatch.CallMethod("Start", none, StartResponse.CreateBuilder());
     }

    public None Stop(None none) { 
      return dispatch.CallMethod("Stop", none, None.CreateBuilder());
     }

    public None Close(None none) { 
      return dispatch.CallMethod("Close", none, None.CreateBuilder());
     }
    #endregion
    // service Dispatch
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CLSCompliant(false)]
    public class Dispatch : global::Google.ProtocolBuffers.IRpcDispatch, global::System.IDisposable {
      private readonly bool dispose;
      private readonly IWordSpellingService implementation;

      public Dispatch(IWordSpellingService implementation) :
        this(implementation, true) {
      }

      public Dispatch(IWordSpellingService implementation, bool dispose) {
        pb::ThrowHelper.ThrowIfNull(this.implementation = implementation, "implementation");
        // Same rule as the client: the flag holds only for an implementation that is IDisposable.
        this.dispose = dispose && implementation is global::System.IDisposable;
      }

      #region Dispose
      public void Dispose() { 
        if (dispose) {
          ((global::System.IDisposable) implementation).Dispose();
        }
      }
      #endregion

      #region method impl
      /// <summary>
      /// The implementation returns a finished message. MergeFrom copies it into the builder the
      /// caller supplied, and Build yields that builder's message type.
      /// </summary>
      public TMessage CallMethod<TMessage, TBuilder>(string methodName, global::Google.ProtocolBuffers.IMessageLite request, global::Google.ProtocolBuffers.IBuilderLite<TMessage, TBuilder> response)
          where TMessage : pb::IMessageLite<TMessage, TBuilder>
          where TBuilder : pb::IBuilderLite<TMessage, TBuilder> {
        switch(methodName){
          case "CheckWord":
             // The request cast throws InvalidCastException if the caller sends a message of the
             // wrong type.
             return response.MergeFrom(implementation.CheckWord((CheckRequest)request)).Build();
          case "GetSuggestions":
             return response.MergeFrom(implementation.GetSuggestions((CheckRequest)request)).Build();
          case "Start":
             return response.MergeFrom(implementation.Start((None)request)).Build();
          case "Stop":
             return response.MergeFrom(implementation.Stop((None)request)).Build();
          case "Close":
             return response.MergeFrom(implementation.Close((None)request)).Build();
          default:
            // The match is ordinal and case-sensitive, so a name such as "checkword" lands here.
            throw pb::ThrowHelper.CreateMissingMethod(typeof(IWordSpellingService), methodName);
        }
      }
      #endregion
    }

    // service ServerStub
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CLSCompliant(false)]
    public class ServerStub : global::Google.ProtocolBuffers.IRpcServerStub, global::System.IDisposable {
      private readonly bool dispose;
      /// <summary>
      /// This is a dispatch, not the service interface, so it can be a Dispatch or another
      /// IRpcDispatch wrapper.
      /// </summary>
      private readonly global::Google.ProtocolBuffers.IRpcDispatch implementation;

      public ServerStub(IWordSpellingService implementation) :
        this(implementation, true) {
      }

      /// <summary>
      /// The same dispose flag goes to the new Dispatch and to the outer constructor. Because
      /// Dispatch is IDisposable, the stub keeps the flag. Disposing the stub then disposes the
      /// Dispatch, which disposes the implementation if that is disposable.
      /// </summary>
      public ServerStub(IWordSpellingService implementation, bool dispose) :
        this(new global::Soltenor.Com.Client.WordSpellingService.Dispatch(implementation, dispose), dispose) {
      }

      /// <param name="implementation">This should be a ServerStubExceptionsDispatch (or similar) instance.</param>
      public ServerStub(global::Google.ProtocolBuffers.IRpcDispatch implementation) :
        this(implementation, true) {
      }

      /// <param name="implementation">This should be a ServerStubExceptionsDispatch (or similar) instance.</param>
      public ServerStub(global::Google.ProtocolBuffers.IRpcDispatch implementation, bool dispose) {
        pb::ThrowHelper.ThrowIfNull(this.implementation = implementation, "implementation");
        this.dispose = dispose && implementation is global::System.IDisposable;
      }

      #region Dispose
      public void Dispose() { 
        if (dispose) {
          ((global::System.IDisposable) implementation).Dispose();
        }
      }
      #endregion

      /// <summary>
      /// The request message type is picked from methodName, then parsed from the stream with the
      /// registry for extensions. The response builder is chosen the same way.
      /// </summary>
      public pb::IMessageLite CallMethod(string methodName, pb::ICodedInputStream input, pb::ExtensionRegistry registry) {
        switch (methodName) {
          case "CheckWord":
            return implementation.CallMethod(methodName, (CheckRequest) CheckRequest.ParseFrom(input, registry), CheckResponse.CreateBuilder());
          case "GetSuggestions":
            return implementation.CallMethod(methodName, (CheckRequest) CheckRequest.ParseFrom(input, registry), CheckResponse.CreateBuilder());
          case "Start":
            // Start reads a None request but builds a StartResponse. Stop and Close build None.
            return implementation.CallMethod(methodName, (None) None.ParseFrom(input, registry), StartResponse.CreateBuilder());
          case "Stop":
            return implementation.CallMethod(methodName, (None) None.ParseFrom(input, registry), None.CreateBuilder());
          case "Close":
            return implementation.CallMethod(methodName, (None) None.ParseFrom(input, registry), None.CreateBuilder());
          default:
            throw pb::ThrowHelper.CreateMissingMethod(typeof(IWordSpellingService), methodName);
        }
      }
    }
  }

  #region Abstract interface
  /// <summary>
  /// Server code implements this contract, and the client stub implements it as well, so either can
  /// stand behind the same interface.
  /// </summary>
  public interface IWordSpellingService {
    CheckResponse CheckWord(CheckRequest checkRequest);

    StartResponse Start(None none);

    None Stop(None none);

    None Close(None none);
    CheckResponse GetSuggestions(CheckRequest checkRequest);
  }
  #endregion
  #endregion
}

#endregion Designer generated code
