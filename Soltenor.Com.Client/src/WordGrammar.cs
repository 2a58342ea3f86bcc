/*
 * Defines the grammar service contract and three adapters that connect it to a name-based RPC
 * layer. WordGrammarService is the client side: each typed method sends its method name, request
 * and an empty reply builder to an IRpcDispatch. On the serving side, ServerStub parses the
 * request type for the named method from an input stream and passes it to an IRpcDispatch; its
 * IWordGrammarService constructors create that as a Dispatch, which casts the request, calls the
 * implementation and merges the reply into the builder. Each adapter disposes what it wraps only
 * if asked to and only if that object is IDisposable.
 */
namespace Soltenor.Com.Client
{
    using System;

    using Google.ProtocolBuffers;

    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static class WordGrammar
    {
        #region Static variables

        internal static readonly object Descriptor;

        #endregion

        #region Extension registration

        public static void RegisterAllExtensions(ExtensionRegistry registry)
        {
        }

        #endregion

        /// <summary>
        /// The method names here are repeated as strings in WordGrammarService, Dispatch and
        /// ServerStub; renaming or adding a method means updating all three.
        /// </summary>
        public interface IWordGrammarService
        {
            #region Methods

            CheckResponse CheckGrammar(CheckRequest checkRequest);

            StartResponse Start(None none);

            None Stop(None none);

            None Close(None none);

            #endregion
        }

        public class WordGrammarService : IWordGrammarService, IRpcDispatch, IDisposable
        {
            #region Fields

            /// <summary>
            /// True only when disposal was requested and the dispatcher is IDisposable, so Dispose
            /// can cast without a check.
            /// </summary>
            private readonly bool dispose;
            private readonly IRpcDispatch dispatch;

            #endregion

            #region Constructors and Destructors

            /// <summary>
            /// Owns the dispatcher by default: disposing this service disposes it when it is
            /// IDisposable.
            /// </summary>
            public WordGrammarService(IRpcDispatch dispatch)
                : this(dispatch, true)
            {
            }

            public WordGrammarService(IRpcDispatch dispatch, bool dispose)
            {
                ThrowHelper.ThrowIfNull(this.dispatch = dispatch, "dispatch");
                this.dispose = dispose && dispatch is IDisposable;
            }

            /// <summary>
            /// Disposes the dispatcher only when this service owns it; otherwise the caller stays
            /// responsible for it.
            /// </summary>
            public void Dispose()
            {
                if (dispose)
                {
                    ((IDisposable)dispatch).Dispose();
                }
            }

            #endregion

            #region Public Methods and Operators

            /// <summary>
            /// Passes straight through, letting this client also act as an IRpcDispatch for another
            /// adapter.
            /// </summary>
            public TMessage CallMethod<TMessage, TBuilder>(
                string method,
                IMessageLite request,
                IBuilderLite<TMessage, TBuilder> response) where TMessage : IMessageLite<TMessage, TBuilder> where TBuilder : IBuilderLite<TMessage, TBuilder>
            {
                return dispatch.CallMethod(method, request, response);
            }

            /// <summary>
            /// Each typed method sends its own name with a fresh builder for its reply type; the
            /// name must match a case in Dispatch and ServerStub.
            /// </summary>
            public CheckResponse CheckGrammar(CheckRequest checkRequest)
            {
                return dispatch.CallMethod(
                    "CheckGrammar", checkRequest, CheckResponse.CreateBuilder());
            }

            public StartResponse Start(None none)
            {
                return dispatch.CallMethod(
                    "Start", none, StartResponse.CreateBuilder());
            }

            public None Stop(None none)
            {
                return dispatch.CallMethod(
                    "Stop", none, None.CreateBuilder());
            }

            public None Close(None none)
            {
                return dispatch.CallMethod(
                    "Close", none, None.CreateBuilder());
            }

            #endregion

            /// <summary>
            /// Maps method names to interface calls; the request must already be the type that
            /// method takes, or the cast throws InvalidCastException.
            /// </summary>
            [System.CLSCompliant(false)]
            [System.Diagnostics.DebuggerNonUserCode]
            public class Dispatch : IRpcDispatch, IDisposable
            {
                #region Fields

                private readonly bool dispose;
                private readonly IWordGrammarService implementation;

                #endregion

                #region Constructors and Destructors

                public Dispatch(IWordGrammarService implementation)
                    : this(implementation, true)
                {
                }

                public Dispatch(IWordGrammarService implementation, bool dispose)
                {
                    ThrowHelper.ThrowIfNull(this.implementation = implementation, "implementation");
                    this.dispose = dispose && implementation is IDisposable;
                }

                public void Dispose()
                {
                    if (dispose)
                    {
                        ((IDisposable)implementation).Dispose();
                    }
                }

                #endregion

                #region Public Methods and Operators

                /// <summary>
                /// The implementation's reply is merged into the caller's builder and built from
                /// it; an unknown name throws the exception made by
                /// ThrowHelper.CreateMissingMethod.
                /// </summary>
                public TMessage CallMethod<TMessage, TBuilder>(
                    string methodName,
                    IMessageLite request,
                    IBuilderLite<TMessage, TBuilder> response) where TMessage : IMessageLite<TMessage, TBuilder> where TBuilder : IBuilderLite<TMessage, TBuilder>
                {
                    switch (methodName)
                    {
                        case "CheckGrammar":
                            return response.MergeFrom(implementation.CheckGrammar((CheckRequest)request)).Build();
                        case "Start":
                            return response.MergeFrom(implementation.Start((None)request)).Build();
                        case "Stop":
                            return response.MergeFrom(implementation.Stop((None)request)).Build();
                        case "Close":
                            return response.MergeFrom(implementation.Close((None)request)).Build();
                        default:
                            throw ThrowHelper.CreateMissingMethod(typeof(IWordGrammarService), methodName);
                    }
                }

                #endregion
            }

            [System.CLSCompliant(false)]
            [System.Diagnostics.DebuggerNonUserCode]
            public class ServerStub : IRpcServerStub, IDisposable
            {
                #region Fields

                private readonly bool dispose;
                private readonly IRpcDispatch implementation;

                #endregion

                #region Constructors and Destructors

                public ServerStub(IWordGrammarService implementation)
                    : this(implementation, true)
                {
                }

                /// <summary>
                /// Wraps implementation in a Dispatch owned by this stub; with dispose true,
                /// disposing the stub disposes the Dispatch, which disposes implementation if it is
                /// IDisposable, and with false neither is disposed.
                /// </summary>
                public ServerStub(IWordGrammarService implementation, bool dispose)
                    : this(new WordGrammarService.Dispatch(implementation, dispose), dispose)
                {
                }

                public ServerStub(IRpcDispatch implementation)
                    : this(implementation, true)
                {
                }

                public ServerStub(IRpcDispatch implementation, bool dispose)
                {
                    ThrowHelper.ThrowIfNull(this.implementation = implementation, "implementation");
                    // As in the other adapters, ownership is kept only when the wrapped object can
                    // be disposed.
                    this.dispose = dispose && implementation is IDisposable;
                }

                public void Dispose()
                {
                    if (dispose)
                    {
                        ((IDisposable)implementation).Dispose();
                    }
                }

                #endregion

                #region Public Methods and Operators

                /// <summary>
                /// Only the method name and raw input arrive here, so each case chooses the request
                /// parser and reply builder types; the request is parsed with registry before
                /// implementation is called.
                /// </summary>
                public IMessageLite CallMethod(
                    string methodName,
                    ICodedInputStream input,
                    ExtensionRegistry registry)
                {
                    switch (methodName)
                    {
                        case "CheckGrammar":
                            return implementation.CallMethod<CheckResponse, CheckResponse.Builder>(methodName, CheckRequest.ParseFrom(input, registry), CheckResponse.CreateBuilder());
                        // Start, Stop and Close all parse a None request; only Start expects a
                        // StartResponse back.
                        case "Start":
                            return implementation.CallMethod<StartResponse, StartResponse.Builder>(methodName, None.ParseFrom(input, registry), StartResponse.CreateBuilder());
                        case "Stop":
                            return implementation.CallMethod<None, None.Builder>(methodName, None.ParseFrom(input, registry), None.CreateBuilder());
                        case "Close":
                            return implementation.CallMethod<None, None.Builder>(methodName, None.ParseFrom(input, registry), None.CreateBuilder());
                        default:
                            throw ThrowHelper.CreateMissingMethod(typeof(IWordGrammarService), methodName);
                    }
                }

                #endregion
            }
        }
    }
}
