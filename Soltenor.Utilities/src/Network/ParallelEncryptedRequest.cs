/*
 * Sends one encrypted request to all four server types at once and reports whether any of them
 * accepted it. SendFireAndForgetAsync starts one SendToServerAsync task per server, each with its
 * own short-lived HttpClient, and then waits on whichever task finishes next. The first success
 * cancels the shared token, which stops the remaining sends, and the method returns true. Failures
 * are skipped until no tasks remain or the overall timeout cancels the rest, and either case
 * returns false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Soltenor.Server.Contracts.NetworkExchange.Client;
using Soltenor.Server.Contracts.Utilities;

namespace Soltenor.Utilities.Network
{
    public static class ParallelEncryptedRequest
    {
        private const string PublicKey = "<RSAKeyValue><Modulus>jYAnXk+cWcOvfqkgdBj6+myBHDY2IztMZKlzUhKse2ZN/U1qiKMbt6g/YFxbWEgjWzox1X5DA+q4PgJyexbJdGFMi7MeQKiaRhrKhNLdpgZdbQlebc/BpxbSppqKkUB8tMie7C2QY5ZezH4HwGucagpR30GLhtVKVbipA3ldBndLU+Pd+MDCj/ia0D5M1Gs2/idNTEIiWIuh+DI+GqquJhPBzeQn8+NU1b8JfLn+ahNiGDIKGn7L4hXb7XfHkls2/IvZaqt0fE25yhZrMTsYHigAjXHcov8kauXy234ZJyBjo/oO1JLbjKECOOp98MAn5VNqTUShplX4k7c94dkZnw==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        
        /// <summary>
        /// This order only sets the order in which tasks start; the first server to succeed wins
        /// regardless of its position.
        /// </summary>
        private static readonly ServerType[] AllServers = new[]
        {
            ServerType.Original,
            ServerType.Mirror,
            ServerType.Gateway,
            ServerType.UniversalBackupServer
        };

        public static async Task<bool> SendFireAndForgetAsync<TRequest>(
            Func<ServerType, string> urlBuilder,
            TRequest request,
            TimeSpan? timeout = default)
            where TRequest : class
        {
            using (var cts = new CancellationTokenSource())
            {
                // A null timeout means 30 seconds, and cancelling this source aborts every send
                // still in flight. Each HttpClient also has its own 15-second timeout.
                cts.CancelAfter(timeout ?? TimeSpan.FromSeconds(30));

                var encryptedClient = new EncryptedClient(PublicKey);

                // ToList runs urlBuilder for each server and starts all four sends immediately. It
                // also produces a list from which finished tasks can be removed.
                var tasks = AllServers.Select(server =>
                    SendToServerAsync(
                        urlBuilder(server),
                        request,
                        encryptedClient,
                        cts))
                    .ToList();

                try
                {
                    while (tasks.Count > 0)
                    {
                        // For example, if two servers fail at 1 and 2 seconds and a third returns
                        // 200 at 3 seconds, the loop runs three times. It returns true on the
                        // third pass and cancels the fourth send.
                        var completed = await Task.WhenAny(tasks).ConfigureAwait(false);
                        tasks.Remove(completed);

                        try
                        {
                            // Awaiting the finished task rethrows its exception if it faulted; the
                            // catch stops one bad server from ending the loop.
                            if (await completed.ConfigureAwait(false))
                            {
                                cts.Cancel();
                                return true;
                            }
                        }
                        catch
                        {
                            // Individual server failed — continue
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // Overall timeout reached
                }

                return false;
            }
        }

        private static async Task<bool> SendToServerAsync<TRequest>(
            string url,
            TRequest request,
            EncryptedClient encryptedClient,
            CancellationTokenSource sharedCts)
            where TRequest : class
        {
            try
            {
                // Each send builds and disposes its own HttpClient and calls CreateRequest
                // separately, so the parallel tasks share no HttpClient.
                using (var client = CreateHttpClient())
                {
                    var body = new ByteArrayContent(
                        JsonUtility.Serialized(encryptedClient.CreateRequest(request)));

                    body.Headers.ContentType =
                        new global::System.Net.Http.Headers.MediaTypeHeaderValue("application/json");

                    var response = await client.PostAsync(url, body, sharedCts.Token)
                                               .ConfigureAwait(false);

                    // Only the status code matters here; the response body is never read.
                    return response.IsSuccessStatusCode;
                }
            }
            catch
            {
                // swallow all exceptions — the caller only looks for a success
                return false;
            }
        }

        private static HttpClient CreateHttpClient()
        {
            var proxy = WebRequest.GetSystemWebProxy();
            proxy.Credentials = CredentialCache.DefaultCredentials;

            var handler = new HttpClientHandler
            {
                Proxy = proxy,
                UseProxy = true,
                UseDefaultCredentials = true
            };

            var client = new HttpClient(handler)
            {
                Timeout = TimeSpan.FromSeconds(15)
            };

            client.DefaultRequestHeaders.ExpectContinue = false;
            return client;
        }
    }
}
