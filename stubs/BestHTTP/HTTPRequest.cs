// Stand-in for BestHTTP's HTTPRequest: real HTTP over HttpClient, callbacks posted to the main thread.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Post, Put }

    public enum HTTPRequestStates { Initial, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public class HTTPRequest
    {
        /// <summary>
        /// Cookies are switched off here, so a Set-Cookie reply is never sent back on later
        /// requests, whereas BestHTTP keeps and resends cookies by default.
        /// </summary>
        static readonly HttpClient client = new HttpClient(new SocketsHttpHandler
        {
            ConnectTimeout = TimeSpan.FromSeconds(20),
            UseCookies = false,
        }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

        readonly Uri uri;
        readonly HTTPMethods method;
        readonly OnRequestFinishedDelegate callback;
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            this.uri = uri;
            method = methodType;
            this.callback = callback;
        }

        internal HTTPRequest(Uri uri) { this.uri = uri; }

        public byte[] RawData { get; set; }
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
        public HTTPRequestStates State { get; internal set; }
        public Exception Exception { get; internal set; }
        public HTTPResponse Response { get; internal set; }

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public HTTPRequest Send()
        {
            StandIn.Loop.BeginWork();
            Task.Run(Run);
            return this;
        }

        async Task Run()
        {
            HTTPRequestStates state;
            HTTPResponse response = null;
            Exception error = null;
            using (var cts = new CancellationTokenSource(Timeout))
            {
                try
                {
                    using (var msg = new HttpRequestMessage(new HttpMethod(method.ToString().ToUpperInvariant()), uri))
                    {
                        if (RawData != null) msg.Content = new ByteArrayContent(RawData);
                        else if (fields.Count > 0) msg.Content = new FormUrlEncodedContent(fields);
                        using (var resp = await client.SendAsync(msg, cts.Token))
                        {
                            byte[] data = await resp.Content.ReadAsByteArrayAsync(cts.Token);
                            response = new HTTPResponse((int)resp.StatusCode, resp.ReasonPhrase ?? "", data);
                        }
                    }
                    state = HTTPRequestStates.Finished;
                }
                catch (OperationCanceledException e) when (cts.IsCancellationRequested)
                {
                    state = HTTPRequestStates.TimedOut; error = e;
                }
                catch (OperationCanceledException e) when (e.InnerException is TimeoutException)
                {
                    state = HTTPRequestStates.ConnectionTimedOut; error = e;
                }
                catch (Exception e)
                {
                    state = HTTPRequestStates.Error; error = e;
                }
            }
            StandIn.Loop.Post(() =>
            {
                State = state;
                Exception = error;
                Response = response;
                try { callback?.Invoke(this, response); }
                catch (Exception e) { UnityEngine.Debug.LogError("Exception in the request callback: " + e); }
            });
            StandIn.Loop.EndWork();
        }
    }
}
