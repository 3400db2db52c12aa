/*
 * Tests QuatavioServiceClient against a fake HTTP handler. The handler records each request as
 * "METHOD path body" and answers from a queue of canned JSON replies, so request shapes, result
 * polling and status mapping can be checked without a server.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Quatavio.Service.Client;
using Quatavio.Service.Client.Client;
using Quatavio.Service.Client.ClientModel.Data;
using Xunit;

namespace Dorrilia.Redux.Tests
{
    public class QuatavioServiceClientTests
    {
        /// <summary>
        /// Replies must be queued in the order the client sends requests. Queue.Dequeue throws
        /// InvalidOperationException when the queue is empty, so an unexpected extra request fails
        /// the test.
        /// </summary>
        class FakeHandler : HttpClientHandler
        {
            public readonly Queue<HttpResponseMessage> Replies = new Queue<HttpResponseMessage>();
            public readonly List<string> Requests = new List<string>();

            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
            {
                // Requests without content are recorded with an empty body after the path.
                var body = request.Content == null ? "" : await request.Content.ReadAsStringAsync();
                Requests.Add($"{request.Method} {request.RequestUri.AbsolutePath} {body}");
                var reply = Replies.Dequeue();
                // Ties the canned reply to the request it answers, as HttpClient would for a real
                // response.
                reply.RequestMessage = request;
                return reply;
            }
        }

        /// <summary>
        /// Builds a reply with UTF-8 JSON content and status 200 unless another code is given.
        /// </summary>
        static HttpResponseMessage Json(string json, HttpStatusCode code = HttpStatusCode.OK) =>
            new HttpResponseMessage(code) { Content = new StringContent(json, Encoding.UTF8, "application/json") };

        static readonly Guid Ws = new Guid("0123456789abcdef0123456789abcdef");
        static readonly Guid Md = new Guid("fedcba9876543210fedcba9876543210");
        static readonly Guid Qid = new Guid("11111111-2222-3333-4444-555555555555");

        [Fact]
        public void RunQueryPostsCamelCaseQueryAndPollsUntilNotInProgress()
        {
            var handler = new FakeHandler();
            // Three replies: the query id, then a result with code 107, then a result with code 0.
            // The client therefore posts the query and then polls for the result twice.
            handler.Replies.Enqueue(Json($"{{\"queryId\":\"{Qid}\"}}"));
            handler.Replies.Enqueue(Json("{\"status\":{\"code\":107}}"));
            handler.Replies.Enqueue(Json("{\"status\":{\"code\":0},\"index\":[0,2],\"values\":[1.5,\"x\"],\"writables\":[\"a\"]}"));
            var client = new QuatavioServiceClient(new RequestClient(handler, "http://host"), new RequestFactory("v1"));
            var query = new Query();
            // AddAxis gives dimension "7" with one member list. The second axis has only
            // dimensions, and its serialised form carries no members key.
            query.AddAxis("7", new List<string> { "70", "71" });
            query.Axes.Add(new Axis { Dimensions = new List<string> { "8" } });

            var response = client.RunQuery(Ws, Md, 5, query);

            // In this path the workspace id is written lowercase without dashes and the model id
            // uppercase without dashes.
            var module = "/v1/workspaces/0123456789abcdef0123456789abcdef/models/FEDCBA9876543210FEDCBA9876543210/modules/5";
            // Keys are camelCase, the slicer is sent as empty arrays, and each poll posts "[]" to
            // the result path with the query id.
            Assert.Equal(new[]
            {
                $"POST {module}/query {{\"axes\":[{{\"dimensions\":[\"7\"],\"members\":[[\"70\",\"71\"]]}},{{\"dimensions\":[\"8\"]}}],\"slicer\":{{\"dimensions\":[],\"tuple\":[]}}}}",
                $"POST {module}/result/{Qid} []",
                $"POST {module}/result/{Qid} []",
            }, handler.Requests);
            Assert.Equal(ClientStatus.Success, response.Status);
            Assert.Equal(QueryCode.Success, response.Item.Status.Code);
            Assert.Equal(new[] { 0, 2 }, response.Item.Index);
            // Values keep their mixed JSON types: a double and a string.
            Assert.Equal(new object[] { 1.5, "x" }, response.Item.Values);

            // The service's metric carries millisecond timestamps.
            handler.Replies.Enqueue(Json($"{{\"queryId\":\"{Qid}\"}}"));
            handler.Replies.Enqueue(Json("{\"status\":{\"code\":0,\"metric\":{\"receivedTimestamp\":1700000000000,\"returnedTimestamp\":1700000000250}},\"index\":[],\"values\":[]}"));
            // 1700000000250 exceeds Int32's maximum of 2,147,483,647, so the timestamp must be
            // read into a 64-bit value.
            Assert.Equal(1700000000250, client.RunQuery(Ws, Md, 5, query).Item.Status.Metric.ReturnedTimestamp);
        }

        [Fact]
        public void GoneAndUnauthorizedMapToTheirStatuses()
        {
            var handler = new FakeHandler();
            // Each call consumes one reply in order: 410 Gone first, then 401 Unauthorized, both
            // with empty bodies.
            handler.Replies.Enqueue(Json("", HttpStatusCode.Gone));
            handler.Replies.Enqueue(Json("", HttpStatusCode.Unauthorized));
            var client = new QuatavioServiceClient(new RequestClient(handler, "http://host"), new RequestFactory("v1"));

            // Gone maps to ClientStatus.Gone, and Unauthorized maps to AuthenticationFailure.
            Assert.Equal(ClientStatus.Gone, client.GetModules(Ws, Md, CancellationToken.None).Status);
            Assert.Equal(ClientStatus.AuthenticationFailure, client.GetModule(Ws, Md, 5, CancellationToken.None).Status);
        }
    }
}
