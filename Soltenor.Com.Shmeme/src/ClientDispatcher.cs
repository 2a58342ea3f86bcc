using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using Soltenor.Com.Shmeme;
using ApplicationException = System.ApplicationException;

namespace Soltenor.Com.Shmeme {
    /// <summary>
    /// Client end. Every call opens its own pipe connection, because the server disconnects after
    /// each reply.
    /// </summary>
    public class ClientDispatcher : BaseDispatcher, Google.ProtocolBuffers.IRpcDispatch {
        private const int ConnectAttemptTimeout = 3000;
        /// <summary>
        /// Total retry budget of 15000 ms, which allows about five 3000 ms attempts.
        /// </summary>
        private const int ConnectTotalTimeout = ConnectAttemptTimeout * 5;
        /// <summary>
        /// IOExceptions carrying this HResult (pipe busy) and timeouts (pipe not created yet) are
        /// retried. Any other connect failure propagates at once.
        /// </summary>
        private const int ErrorSemTimeoutHResult = unchecked((int)0x8007_0079);

        public ClientDispatcher(int serverId) : base(serverId, client: true) {
            // The client-alive mutex, created owned by the base constructor, is held for this
            // object's lifetime. The host's watchdog waits on it, so releasing or abandoning it
            // shuts the host down. A mutex is thread-affine, so it must be released on this
            // constructing thread.
        }

        public static ClientDispatcher Create(string hostExec, string type) {
            // UseShellExecute must be false for EnvironmentVariables to apply. The host reads
            // TypeForDispatch in ServerDispatcher.Run.
            Process hostProcess = Process.Start(new ProcessStartInfo(hostExec) {
                                                                                  UseShellExecute = false,
                                                                                  EnvironmentVariables = {
                                                                                                             { TypeForDispatch, type }
                                                                                                         }
                                                                                });
            if (hostProcess == null) {
                throw new InvalidOperationException("Failed to start host process: " + hostExec);
            }
            // Both sides derive the pipe and mutex names from the host process id.
            return new ClientDispatcher(hostProcess.Id);
        }

        public TMessage CallMethod<TMessage, TBuilder>(string method, Google.ProtocolBuffers.IMessageLite request, Google.ProtocolBuffers.IBuilderLite<TMessage, TBuilder> response)
            where TMessage : Google.ProtocolBuffers.IMessageLite<TMessage, TBuilder> where TBuilder : Google.ProtocolBuffers.IBuilderLite<TMessage, TBuilder> {
            Packet packet = Packet.CreateBuilder()
                                  .SetMethod(method)
                                  .SetPayload(request.ToByteString())
                                  .Build();

            using (NamedPipeClientStream pipe = ConnectPipe()) {
                Utils.WritePacket(pipe, packet);
                pipe.Flush();
                packet = Utils.ReadPacket(pipe);
            }

            if (packet.HasException) {
                // Server-side failures arrive as a serialized exception and are rethrown here
                // instead of returning a payload.
                throw Utils.DeserializeException(packet.Exception.ToByteArray());
            }

            return response.MergeFrom(packet.Payload).Build();
        }

        private NamedPipeClientStream ConnectPipe() {
            int connectStart = Environment.TickCount;
            while (true) {
                var pipe = new NamedPipeClientStream(".", PipeName, PipeDirection.InOut);
                try {
                    pipe.Connect(ConnectAttemptTimeout);
                    return pipe;
                } catch (Exception ex) when ((ex is TimeoutException || ex is IOException && ex.HResult == ErrorSemTimeoutHResult) && Environment.TickCount - connectStart < ConnectTotalTimeout) {
                    pipe.Dispose();
                } catch {
                    pipe.Dispose();
                    throw;
                }
            }
        }

        protected override void Dispose(bool disposing) {
            // This is skipped on the finalizer path. The finalizer thread never owns the mutex,
            // and an unreleased mutex becomes abandoned when its owner ends.
            if (disposing && ClientAlive != null) {
                try {
                    ClientAlive.ReleaseMutex();
                } catch (ApplicationException) {
                    // The mutex is not owned by the calling thread; nothing to release.
                }
            }
            // The base class closes the handle, so ownership must be released before this line.
            base.Dispose(disposing);
        }

        ~ClientDispatcher() {
            Dispose(disposing: false);
        }
    }
}
