/*
 * Connects IItdParsingService calls to the protocol buffers RPC layer in both directions. On the
 * calling side, ItdParsingService sends each interface call to an IRpcDispatch as a method name, a
 * request and a new response builder. On the serving side, ServerStub reads the request for a
 * named method from a coded input stream and picks that method's response builder. It passes both
 * to an IRpcDispatch, usually a Dispatch, which calls the matching interface method and builds the
 * reply from its result. The method-name strings must match across all three switch points. Each
 * wrapper disposes what it wraps only when asked to and when that object is disposable.
 */
using System;



namespace Soltenor.Com.Client {
  [global::System.CLSCompliant(false)]
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public class ItdParsingService : global::Soltenor.Com.Client.IItdParsingService, global::Google.ProtocolBuffers.IRpcDispatch, global::System.IDisposable {
    /// <summary>
    /// True only when the caller asked for disposal and the dispatch implements IDisposable, so the
    /// cast in Dispose cannot fail.
    /// </summary>
    private readonly bool dispose;
    private readonly global::Google.ProtocolBuffers.IRpcDispatch dispatch;
    /// <summary>
    /// The one-argument form takes ownership: it passes true, so disposing this client also
    /// disposes a disposable dispatch.
    /// </summary>
    public ItdParsingService(global::Google.ProtocolBuffers.IRpcDispatch dispatch) : this(dispatch, true) { }
    public ItdParsingService(global::Google.ProtocolBuffers.IRpcDispatch dispatch, bool dispose) {
      // The field is assigned inside the null-check argument, so the check sees exactly the value
      // that gets stored.
      global::Google.ProtocolBuffers.ThrowHelper.ThrowIfNull(this.dispatch = dispatch, "dispatch");
      this.dispose = dispose && dispatch is global::System.IDisposable;
    }
    public void Dispose() {
      if (dispose) {
        ((global::System.IDisposable) this.dispatch).Dispose();
      }
    }

    /// <summary>
    /// Forwards unchanged, so this client can itself serve as an IRpcDispatch, for example when
    /// handed to a ServerStub or another client.
    /// </summary>
    TMessage global::Google.ProtocolBuffers.IRpcDispatch.CallMethod<TMessage, TBuilder>(string method, global::Google.ProtocolBuffers.IMessageLite request, global::Google.ProtocolBuffers.IBuilderLite<TMessage, TBuilder> response) {
      return dispatch.CallMethod(method, request, response);
    }

    /// <summary>
    /// Sends the request under the name "Parse" with a fresh ParseResponse builder; the dispatch
    /// fills and builds the reply.
    /// </summary>
    public global::Soltenor.Com.Client.ParseResponse Parse(global::Soltenor.Com.Client.FileOperationRequest fileOperationRequest)
{
      return dispatch.CallMethod(
        "Parse",
        fileOperationRequest,
        global::Soltenor.Com.Client.ParseResponse.CreateBuilder());
    }

    public global::Soltenor.Com.Client.TuResponse GetTu(global::Soltenor.Com.Client.TuRequest tuRequest)
    {
      return dispatch.CallMethod(
        "GetTu",
        tuRequest,
        global::Soltenor.Com.Client.TuResponse.CreateBuilder());
    }

    /// <summary>
    /// Like the other None-returning calls below, this supplies None's builder, so the reply is
    /// always a None message whatever the far side returns.
    /// </summary>
    public global::Soltenor.Com.Client.None SetTarget(global::Soltenor.Com.Client.SetTargetRequest setTargetRequest)
    {
      return dispatch.CallMethod(
        "SetTarget",
        setTargetRequest,
        global::Soltenor.Com.Client.None.CreateBuilder());
    }

    public global::Soltenor.Com.Client.None Save(global::Soltenor.Com.Client.FileOperationRequest fileOperationRequest)
{
      return dispatch.CallMethod(
        "Save",
        fileOperationRequest,
        global::Soltenor.Com.Client.None.CreateBuilder());
    }

    /// <summary>
    /// Close and CheckInstalled carry no request data of their own; the caller passes a None
    /// message.
    /// </summary>
    public global::Soltenor.Com.Client.None Close(global::Soltenor.Com.Client.None none)
{
      return dispatch.CallMethod(
        "Close",
        none,
        global::Soltenor.Com.Client.None.CreateBuilder());
    }

    public global::Soltenor.Com.Client.None CheckInstalled(global::Soltenor.Com.Client.None none)
{
      return dispatch.CallMethod(
        "CheckInstalled",
        none,
        global::Soltenor.Com.Client.None.CreateBuilder());
    }

    /// <summary>
    /// Server-side router that turns a method name plus an already-parsed request into a call on an
    /// IItdParsingService.
    /// </summary>
    [global::System.CLSCompliant(false)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Dispatch : global::Google.ProtocolBuffers.IRpcDispatch, global::System.IDisposable {
      private readonly bool dispose;
      private readonly global::Soltenor.Com.Client.IItdParsingService implementation;
      public Dispatch(global::Soltenor.Com.Client.IItdParsingService implementation) : this(implementation, true) { }
      public Dispatch(global::Soltenor.Com.Client.IItdParsingService implementation, bool dispose) {
        global::Google.ProtocolBuffers.ThrowHelper.ThrowIfNull(this.implementation = implementation, "implementation");
        // The same ownership rule as the client: disposal happens only if requested and the
        // implementation is disposable.
        this.dispose = dispose && implementation is global::System.IDisposable;
      }
      public void Dispose() {
        if (dispose) {
          ((global::System.IDisposable) this.implementation).Dispose();
        }
      }

      /// <summary>
      /// Casts the request to the type the named method expects; a request of another type throws
      /// InvalidCastException from the cast. The implementation's reply is merged into the caller's
      /// builder and built, so the result has the caller's TMessage type. For example, "GetTu" with
      /// a TuRequest calls GetTu, and the returned TuResponse is copied into the supplied builder.
      /// </summary>
      public TMessage CallMethod<TMessage, TBuilder>(string methodName, global::Google.ProtocolBuffers.IMessageLite request, global::Google.ProtocolBuffers.IBuilderLite<TMessage, TBuilder> response)
        where TMessage : global::Google.ProtocolBuffers.IMessageLite<TMessage, TBuilder>
        where TBuilder : global::Google.ProtocolBuffers.IBuilderLite<TMessage, TBuilder> {
        switch(methodName) {
          case "Parse":
            return response.MergeFrom(implementation.Parse((global::Soltenor.Com.Client.FileOperationRequest) request)).Build();
          case "GetTu":
            return response.MergeFrom(implementation.GetTu((global::Soltenor.Com.Client.TuRequest) request)).Build();
          case "SetTarget":
            return response.MergeFrom(implementation.SetTarget((global::Soltenor.Com.Client.SetTargetRequest) request)).Build();
          case "Save":
            return response.MergeFrom(implementation.Save((global::Soltenor.Com.Client.FileOperationRequest) request)).Build();
          case "Close":
            return response.MergeFrom(implementation.Close((global::Soltenor.Com.Client.None) request)).Build();
          case "CheckInstalled":
            return response.MergeFrom(implementation.CheckInstalled((global::Soltenor.Com.Client.None) request)).Build();
          // Names are matched exactly and case-sensitively; any other name, such as "parse", ends
          // in the missing-method exception for this interface.
          default:
            throw global::Google.ProtocolBuffers.ThrowHelper.CreateMissingMethod(typeof(global::Soltenor.Com.Client.IItdParsingService), methodName);
        }
      }
    }

    /// <summary>
    /// Entry point for incoming calls: it turns raw input for a named method into typed messages
    /// and hands them to an IRpcDispatch.
    /// </summary>
    [global::System.CLSCompliant(false)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class ServerStub : global::Google.ProtocolBuffers.IRpcServerStub, global::System.IDisposable {
      private readonly bool dispose;
      private readonly global::Google.ProtocolBuffers.IRpcDispatch implementation;
      public ServerStub(global::Soltenor.Com.Client.IItdParsingService implementation) : this(implementation, true) { }
      /// <summary>
      /// Wraps the implementation in a Dispatch with the same flag. When dispose is true, disposing
      /// the stub disposes the Dispatch, which in turn disposes a disposable implementation.
      /// </summary>
      public ServerStub(global::Soltenor.Com.Client.IItdParsingService implementation, bool dispose) : this(new global::Soltenor.Com.Client.ItdParsingService.Dispatch(implementation, dispose), dispose) { }
      public ServerStub(global::Google.ProtocolBuffers.IRpcDispatch implementation) : this(implementation, true) { }
      public ServerStub(global::Google.ProtocolBuffers.IRpcDispatch implementation, bool dispose) {
        global::Google.ProtocolBuffers.ThrowHelper.ThrowIfNull(this.implementation = implementation, "implementation");
        this.dispose = dispose && implementation is global::System.IDisposable;
      }
      public void Dispose() {
        if (dispose) {
          ((global::System.IDisposable) this.implementation).Dispose();
        }
      }

      /// <summary>
      /// Each case parses the request type for that method from input, using registry for
      /// extensions, and pairs it with that method's response builder. Parse and Save both read a
      /// FileOperationRequest but get different reply builders.
      /// </summary>
      public global::Google.ProtocolBuffers.IMessageLite CallMethod(string methodName, global::Google.ProtocolBuffers.ICodedInputStream input, global::Google.ProtocolBuffers.ExtensionRegistry registry) {
        switch (methodName) {
          case "Parse":
            return implementation.CallMethod(
              methodName,
              global::Soltenor.Com.Client.FileOperationRequest.ParseFrom(input, registry),
              global::Soltenor.Com.Client.ParseResponse.CreateBuilder());
          case "GetTu":
            return implementation.CallMethod(
              methodName,
              global::Soltenor.Com.Client.TuRequest.ParseFrom(input, registry),
              global::Soltenor.Com.Client.TuResponse.CreateBuilder());
          case "SetTarget":
            return implementation.CallMethod(
              methodName,
              global::Soltenor.Com.Client.SetTargetRequest.ParseFrom(input, registry),
              global::Soltenor.Com.Client.None.CreateBuilder());
          case "Save":
            return implementation.CallMethod(
              methodName,
              global::Soltenor.Com.Client.FileOperationRequest.ParseFrom(input, registry),
              global::Soltenor.Com.Client.None.CreateBuilder());
          case "Close":
            return implementation.CallMethod(
              methodName,
              global::Soltenor.Com.Client.None.ParseFrom(input, registry),
              global::Soltenor.Com.Client.None.CreateBuilder());
          case "CheckInstalled":
            return implementation.CallMethod(
              methodName,
              global::Soltenor.Com.Client.None.ParseFrom(input, registry),
              global::Soltenor.Com.Client.None.CreateBuilder());
          // An unknown name throws before anything is read from input.
          default:
            throw global::Google.ProtocolBuffers.ThrowHelper.CreateMissingMethod(typeof(global::Soltenor.Com.Client.IItdParsingService), methodName);
        }
      }
    }
  }
}
