/*
 * Sends TestApiClient requests to a real loopback echo server and checks two things: the request
 * the client sent, as echoed back, and the BaseResult the client builds. StubFixture starts the
 * server once for the test class on a free port, and xUnit disposes it after the class. _deadUri
 * points at a port that was free when probed, so connections to it are expected to fail.
 * TestApiClient only exposes the protected Send methods of ApiClientBaseClass.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Xml.Serialization;
using Brimerel.Adapt.BaseModel;
using Brimerel.ApiClientBase;
using Newtonsoft.Json.Linq;
using RestStub;
using Xunit;

namespace Brimerel.Tests
{
    public class TestApiClient : ApiClientBaseClass
    {
        public TestApiClient(string baseUri, string serviceId = "test-service", ClientInfo clientInfo = null)
            : base(baseUri, serviceId, clientInfo)
        {
        }

        public BaseResult<T> Post<T>(object body, string apiPath, List<HeaderValue> headers = null) => SendPostRequest<T>(body, apiPath, headers);
        /// <summary>
        /// A non-null uri sends the request to that address instead of the constructor's base URI.
        /// </summary>
        public BaseResult<T> Get<T>(string apiPath, string uri = null) => SendGetRequest<T>(apiPath, null, uri);
        public BaseResult<T> GetXml<T>(string apiPath) => SendGetRequestforC4S<T>(apiPath);
    }

    [XmlRoot("echo")]
    public class XmlEcho
    {
        [XmlElement("method")] public string Method { get; set; }
        [XmlElement("accept")] public string Accept { get; set; }
    }

    public sealed class StubFixture : IDisposable
    {
        readonly HttpListener _listener;

        public StubFixture()
        {
            BaseUri = $"http://127.0.0.1:{FreePort()}/";
            _listener = RestStubServer.Start(BaseUri);
        }

        public string BaseUri { get; }

        public static int FreePort()
        {
            // Port 0 lets the OS choose an unused port; the code reads it from LocalEndpoint, then
            // stops the probe so the HttpListener can bind that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose() => _listener.Close();
    }

    public class ApiClientTests : IClassFixture<StubFixture>
    {
        readonly string _baseUri;
        /// <summary>
        /// This field initializer runs for each test instance, so each test probes its own port; no
        /// server is ever started on it.
        /// </summary>
        readonly string _deadUri = $"http://127.0.0.1:{StubFixture.FreePort()}/";

        public ApiClientTests(StubFixture stub)
        {
            _baseUri = stub.BaseUri;
        }

        [Fact]
        public void Post_RoundTrip_SendsCamelCaseBodyAndClientHeaders()
        {
            var client = new TestApiClient(_baseUri, "test-service", new ClientInfo { ClientVersion = "2.1", ClientEnv = "TEST" });
            // The per-call ClientVersion "old" is expected to lose to the ClientInfo value "2.1",
            // while X-Extra passes through unchanged.
            var headers = new List<HeaderValue> { new HeaderValue("ClientVersion", "old"), new HeaderValue("X-Extra", "x") };

            var result = client.Post<JObject>(new { ItemName = "a", Count = 2 }, "api/items", headers);

            Assert.True(result.IsSuccess);
            // SentContentSize is the length of the camel-cased JSON body:
            // {"itemName":"a","count":2} is 26 characters.
            Assert.Equal("{\"itemName\":\"a\",\"count\":2}".Length, result.SentContentSize);
            var echo = result.Result;
            Assert.Equal("POST", (string)echo["method"]);
            Assert.Equal("/api/items", (string)echo["path"]);
            Assert.Equal("a", (string)echo["body"]["itemName"]);
            Assert.Equal(2, (int)echo["body"]["count"]);
            var sent = echo["headers"];
            Assert.Equal("2.1", (string)sent["ClientVersion"]);
            Assert.Equal("TEST", (string)sent["ClientEnv"]);
            // AgentNm is expected as "Alm" even though neither ClientInfo nor the headers list
            // sets it.
            Assert.Equal("Alm", (string)sent["AgentNm"]);
            Assert.Equal("test-service", (string)sent["Sprox-Service"]);
            Assert.Equal("x", (string)sent["X-Extra"]);
        }

        [Fact]
        public void Get_WithUri_ReachesThatAddressInsteadOfTheBase()
        {
            // The client's own base is the dead port, so a success shows the request went to the
            // server URI passed as uri, with the query string kept.
            var result = new TestApiClient(_deadUri).Get<JObject>("api/items?id=1", _baseUri);

            Assert.True(result.IsSuccess);
            Assert.Equal("GET", (string)result.Result["method"]);
            Assert.Equal("/api/items?id=1", (string)result.Result["path"]);
        }

        [Fact]
        public void XmlGet_AsksForXmlAndReadsTheXmlBody()
        {
            // The server echoes the Accept header, so "application/xml" shows that the XML GET
            // asks for XML.
            var result = new TestApiClient(_baseUri).GetXml<XmlEcho>("api/xml/status");

            Assert.True(result.IsSuccess);
            Assert.Equal("GET", result.Result.Method);
            Assert.Equal("application/xml", result.Result.Accept);
        }

        [Fact]
        public void NullResult_IsSuccessWithoutReadingTheBody()
        {
            // With NullResult as the type, the call succeeds with a null Result even though the
            // server sends a JSON body.
            var result = new TestApiClient(_baseUri).Get<NullResult>("api/items");

            Assert.True(result.IsSuccess);
            Assert.Null(result.Result);
        }

        [Fact]
        public void ErrorStatus_GivesErrorResult()
        {
            // The server answers 404 with plain text for this path; Error is expected to name the
            // apiPath and the status name, and ErrorDetail to put "Content: " before the response
            // text.
            var result = new TestApiClient(_baseUri).Get<JObject>("missing/path");

            Assert.False(result.IsSuccess);
            Assert.Equal(HttpStatusCode.NotFound, result.StatusCode);
            Assert.Equal("Not Found", result.ReasonPhrase);
            Assert.Equal("API call to missing/path. StatusCode:NotFound", result.Error);
            Assert.Equal("Content: No such path: /missing/path", result.ErrorDetail);
        }

        [Fact]
        public void TransportFailure_GivesErrorResultWithRootCause()
        {
            // The failure happens before any HTTP response, so Error is a fixed message and
            // ErrorDetail starts with the full type name of the innermost socket exception.
            var result = new TestApiClient(_deadUri).Get<JObject>("api/items");

            Assert.False(result.IsSuccess);
            Assert.Equal("Http error in ApiClientBaseClass", result.Error);
            Assert.StartsWith(typeof(SocketException).FullName, result.ErrorDetail);
        }

        [Fact]
        public void ServiceId_RequiredUnlessGatewayClient()
        {
            // A null service id is expected to fail before any response and to be reported like a
            // transport failure; IsGatewayClient lifts that requirement, and the Sprox-Service
            // header is then missing from the echo.
            var missing = new TestApiClient(_baseUri, null).Get<JObject>("api/items");
            Assert.False(missing.IsSuccess);
            Assert.Equal("Http error in ApiClientBaseClass", missing.Error);
            Assert.Contains("SPROX ServiceId is required", missing.ErrorDetail);

            var gateway = new TestApiClient(_baseUri, null) { IsGatewayClient = true }.Get<JObject>("api/items");
            Assert.True(gateway.IsSuccess);
            Assert.Null(gateway.Result["headers"]["Sprox-Service"]);
        }
    }
}
