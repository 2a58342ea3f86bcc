#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO.Pipes;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using Soltenor.Com.Shmeme;

namespace Soltenor.Com.Shmeme {
    /// <summary>
    /// Both processes derive the same names from one id. For example, id 4242 gives pipe
    /// "Soltenor_4242" and mutex "Soltenor_client_alive_4242".
    /// </summary>
    public abstract class BaseDispatcher: IDisposable {
        protected const string     TypeForDispatch = "TypeForDispatch";
        protected       Mutex?     ClientAlive;
        protected       string     PipeName;

        protected BaseDispatcher(int id, bool client) {
            string idstr = id.ToString("G");
            PipeName = "Soltenor_" + idstr;
            string clientAliveMutex = "Soltenor_client_alive_" + idstr;
            // The client creates the mutex, owned from the start; the server only opens an
            // existing one. A null value means no client was found.
            ClientAlive = client
                              ? new Mutex(initiallyOwned: true, clientAliveMutex)
                              : OpenServerMutex(clientAliveMutex);
        }

        private static Mutex? OpenServerMutex(string clientAliveMutex) {
            try {
                return Mutex.OpenExisting(clientAliveMutex);
            } catch (WaitHandleCannotBeOpenedException) {
                // Client was not running
                return null;
            }
        }

        public void Dispose() {
            Dispose(disposing: true);
            GC.SuppressFinalize(obj: this);
        }

        protected virtual void Dispose(bool disposing) {
            // On a multi-threaded client normal dispose could happen at a bad time.
            // We therefore use Interlocked.Exchange as a thread-safe way to ensure
            // just one release will be performed in all cases.
            var aliveClientMutex = Interlocked.Exchange(ref ClientAlive, null);
            // This only closes the handle. Releasing ownership is ClientDispatcher's job and has
            // to happen first.
            aliveClientMutex?.Dispose();
        }
    }
    
    /// <summary>
    /// Host-side end. It serves the public message-taking methods of one exported object until the
    /// client goes away.
    /// </summary>
    public class ServerDispatcher : BaseDispatcher {
        private delegate Google.ProtocolBuffers.IMessageLite Processor(Google.ProtocolBuffers.ByteString data);

        private static readonly Type[] ParserParams = { typeof(Google.ProtocolBuffers.ByteString) };

        private static readonly Type MessageType = typeof(Google.ProtocolBuffers.IMessageLite);

        private readonly Dictionary<string, Processor> _dyninvoke;

        public ServerDispatcher(int serverId, object serveiceImplementation) : base(serverId, client: false) {
            var wdThread = new Thread(WatchDog) {
                                                    IsBackground = true
                                                };
            // The watchdog gets the constructing thread so it can abort it when the client
            // disappears.
            wdThread.Start(Thread.CurrentThread);

            _dyninvoke = CreateProcessors(serveiceImplementation);
        }

        /// <summary>
        /// Returns at once when TypeForDispatch is absent, so an app can call this unconditionally
        /// at startup. In host mode it blocks until the client leaves.
        /// </summary>
        public static void Run() {
            var currprocess = System.Diagnostics.Process.GetCurrentProcess();
            var processMetadata = Environment.GetEnvironmentVariable(TypeForDispatch);
            if (processMetadata == null) {
                // RPC host mode not activated. The rest of the app can continue booting normally
                return;
            }

            var catalog = new AssemblyCatalog(Assembly.GetEntryAssembly());
            var provider = new CompositionContainer(catalog);
            // The environment value is used as the MEF contract name, resolved from the entry
            // assembly's exports.
            object singleton = provider.GetExportedValue<object>(processMetadata);
            using ServerDispatcher dispatcher = new ServerDispatcher(currprocess.Id, singleton);
            try {
                if (dispatcher.ClientAlive == null) {
                    return;
                }
                using NamedPipeServerStream pipe = new NamedPipeServerStream(dispatcher.PipeName, PipeDirection.InOut, maxNumberOfServerInstances: 1, PipeTransmissionMode.Message);
                while (true) {
                    try {
                        dispatcher.ProcessIteration(pipe);
                    } catch (System.IO.IOException) {
                        // A client that drops mid-call ends only its own exchange; the pipe is
                        // freed for the next one.
                        pipe.Disconnect();
                    }
                }
            } catch (ThreadAbortException) {
                // Cancels the watchdog's abort so Run returns normally and the using declarations
                // dispose the pipe and dispatcher.
                Thread.ResetAbort();
            }
        }

        private void ProcessIteration(NamedPipeServerStream pipe) {
            pipe.WaitForConnection();
            var packet = Utils.ReadPacket(pipe);
            string method = packet.Method;
            // Any processing failure, including an unknown method name, goes back to the client as
            // an exception packet instead of ending the loop.
            try {
                Google.ProtocolBuffers.IMessageLite result = Process(method, packet.Payload);
                packet = Packet.CreateBuilder()
                               .SetMethod(method)
                               .SetPayload(result.ToByteString())
                               .Build();
            } catch (Exception ex) {
                packet = Packet.CreateBuilder()
                               .SetMethod(method)
                               .SetException(Google.ProtocolBuffers.ByteString.CopyFrom(Utils.SerializeException(ex)))
                               .Build();
            }
            Utils.WritePacket(pipe, packet);
            pipe.Flush();
            // Waits until the client has read the reply, so Disconnect does not discard unread
            // data.
            pipe.WaitForPipeDrain();
            pipe.Disconnect();
        }

        private void WatchDog(object? obj) {
            if (!(obj is Thread thrd) || ClientAlive == null) {
                // Invocation was wrong
                return;
            }

            try {
                // WaitOne returns on a normal release. AbandonedMutexException means the client
                // ended without releasing. Both paths fall through to the abort in finally.
                ClientAlive.WaitOne();
                return;
            } catch (AbandonedMutexException) {
                // The client went away without releasing the mutex.
                return;
            } finally {
                thrd.Abort();
                try {
                    // Client went away, but we probably still have one blocking server instance.
                    // Wake it up by connecting to it.
                    using var pingstream = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut);
                    pingstream.Connect(timeout: 1000);
                } catch {
                }
            }
        }

        private Google.ProtocolBuffers.IMessageLite Process(string name, Google.ProtocolBuffers.ByteString data) {
            if (!_dyninvoke.TryGetValue(name, out Processor? processor)) {
                throw new MissingMethodException("Implementation not found");
            }
            return processor(data);
        }

        private static Dictionary<string, Processor> CreateProcessors(object impl) {
            Dictionary<string, Processor> processors = new Dictionary<string, Processor>();
            // Only public methods qualify. The candidates need exactly one parameter, and both the
            // parameter and the return type must be IMessageLite. Two qualifying methods with the
            // same name make Add throw.
            foreach (MethodInfo method in impl.GetType().GetMethods()) {
                ParameterInfo[] mparams = method.GetParameters();
                if (mparams.Length != 1 || !MessageType.IsAssignableFrom(mparams[0].ParameterType)) {
                    // Optimistic ignoration. Not our kind of implementation.
                    continue;
                }
                Type mreturn = method.ReturnType;
                if (!MessageType.IsAssignableFrom(mreturn)) {
                    // Optimistic ignoration. Not our kind of implementation.
                    continue;
                }

                // The parameter type must expose a public static ParseFrom(ByteString).
                MethodInfo parser = mparams[0].ParameterType.GetMethod("ParseFrom", BindingFlags.Public | BindingFlags.Static, binder: null, ParserParams, modifiers: null);
                ParameterExpression parameter = Expression.Parameter(ParserParams[0], "message");
                ConstantExpression instance = Expression.Constant(impl);
                Expression smethod = Expression.Call(parser, parameter);
                smethod = Expression.Call(instance, method, smethod);

                // Compiled once per method into data => impl.Method(ParamType.ParseFrom(data)), so
                // each call avoids a reflection invoke.
                processors.Add(method.Name, Expression.Lambda<Processor>(smethod, parameter).Compile());
            }
            return processors;
        }

        ~ServerDispatcher() {
            Dispose(disposing: false);
        }
    }
}
