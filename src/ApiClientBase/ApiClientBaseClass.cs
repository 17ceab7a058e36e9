/*
 * Base for synchronous HTTP API clients. Derived classes call the protected Send helpers, which
 * all go through SendRequestCommon. That method resolves the URL against the base URI or an
 * override, serializes any body to JSON, and adds caller, client-info and service headers. It then
 * sends the request with a fresh HttpClient and maps the outcome into a BaseResult<T>.
 * IsGatewayClient decides whether a service id is required, so it must be set before the first
 * send.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Xml.Serialization;
using Brimerel.Adapt.BaseModel;

namespace Brimerel.ApiClientBase
{
    public class ApiClientBaseClass
    {
        readonly Uri _baseUri;
        const string ApplicationJson = "application/json";
        const string ApplicationXml = "application/xml";
        /// <summary>
        /// Applied to the HttpClient created for each request; a call that runs longer ends in the
        /// catch path of SendRequestCommon.
        /// </summary>
        readonly TimeSpan _defaultTimeout = TimeSpan.FromMinutes(2);
        
        readonly string _serviceId;
        readonly ClientInfo _clientInfo;

        /// <summary>
        /// False by default, which makes every request require a non-null service id and send it as
        /// the Sprox-Service header.
        /// </summary>
        public bool IsGatewayClient { get; set; }
        public string BaseUri
        {
            get
            {
                return _baseUri != null ? _baseUri.ToString() : "";
            }
        }

        protected ApiClientBaseClass(string baseUri, string serviceId, ClientInfo clientInfo = null)
        {
            // Throws for a string that is not an absolute URI, so a bad base address fails at
            // construction.
            _baseUri = new Uri(baseUri);
            _serviceId = serviceId;
            _clientInfo = clientInfo;
        }

        protected BaseResult<T> SendPostRequest<T>(object requestContent, string apiPath, List<HeaderValue> headers = null)
        {
            return SendRequestCommon<T>(requestContent, apiPath, HttpMethod.Post, headers, ApplicationJson);
        }
        protected BaseResult<T> SendPutRequest<T>(object requestContent, string apiPath, List<HeaderValue> headers = null)
        {
            return SendRequestCommon<T>(requestContent, apiPath, HttpMethod.Put, headers, ApplicationJson);
        }
        protected BaseResult<T> SendGetRequest<T>(string apiPath, List<HeaderValue> headers = null, string uri = null)
        {
            return SendRequestCommon<T>(null, apiPath, HttpMethod.Get, headers, ApplicationJson, uri);
        }
        protected BaseResult<T> SendDeleteRequest<T>(string apiPath, List<HeaderValue> headers = null)
        {
            return SendRequestCommon<T>(null, apiPath, HttpMethod.Delete, headers, ApplicationJson);
        }

        /// <summary>
        /// Same as SendGetRequest, but asks for XML and reads the response with XmlSerializer, so T
        /// must be usable by XmlSerializer.
        /// </summary>
        protected BaseResult<T> SendGetRequestforC4S<T>(string apiPath, List<HeaderValue> headers = null)
        {
            return SendRequestCommon<T>(null, apiPath, HttpMethod.Get, headers, ApplicationXml);
        }
        /// <summary>
        /// Sends one request synchronously and never throws for transport, HTTP or response-body
        /// failures; failures come back as IsSuccess false with Error and ErrorDetail set.
        /// </summary>
        BaseResult<T> SendRequestCommon<T>(object requestContent, string apiPath, HttpMethod httpMethod, List<HeaderValue> headers = null, string applicationJsonorXml = null, string baseUrl = null)
        {
            
            // Runs outside the try, as does the body serialization below. A bad path, a bad
            // override URL or a body that fails to serialize throws to the caller instead of
            // returning a failed result.
            Uri uri = GetUri(apiPath, baseUrl);
            // The body is always JSON-serialized, even when the XML media type is passed, so the
            // XML path only makes sense for bodiless GETs; the media type is also asked for in Accept
            // and an XML response is read with XmlSerializer.
            var jsonInput = requestContent == null ? null : JsonSerializeHelper.Serialize(requestContent);

            HttpResponseMessage response;
            BaseResult<T> result = new BaseResult<T>();

            try
            {                
                StringContent content = jsonInput == null ? null : new StringContent(jsonInput, Encoding.UTF8, applicationJsonorXml);
                // Counts the UTF-16 characters of the JSON text, not encoded bytes; it is zero
                // when there is no body.
                result.SentContentSize = jsonInput?.Length ?? 0;
                HttpRequestMessage request = new HttpRequestMessage()
                {
                    RequestUri = uri,
                    Method = httpMethod,
                    Content = content                                        
                };
                // Runs inside the try, so the missing-service-id exception from
                // UpdateRequestHeaders comes back as a failed result instead of being thrown.
                UpdateRequestHeaders(request, headers);
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(applicationJsonorXml));

                var sw = Stopwatch.StartNew();

                // A new client and handler are created and disposed for each call, using the
                // system default proxy and the current user's credentials.
                using (var client = new HttpClient(new HttpClientHandler() { Proxy = WebRequest.DefaultWebProxy, UseDefaultCredentials = true }) { Timeout = _defaultTimeout})
                {                    
                    // Blocks on the send, so exceptions arrive wrapped; this is why the catch
                    // unwraps them to the innermost one.
                    response = client.SendAsync(request).Result;                    
                }
                sw.Stop();
                // Measures only the send itself, in whole milliseconds; it stays zero when the
                // send throws.
                result.Elapsed = sw.ElapsedMilliseconds;
            }
            catch (Exception e)
            {
                // Frame 1 is the method that called SendRequestCommon, and its declaring type's
                // name goes into Error.
                var callingFrame = new StackTrace().GetFrames()?[1];
                var callingClass = callingFrame?.GetMethod()?.DeclaringType?.Name;

                while (e.InnerException != null)
                {
                    e = e.InnerException;
                }

                result.Error = $"Http error in {callingClass}";
                result.ErrorDetail = $"{e}";
                return result;
            }

            if (response.IsSuccessStatusCode)
            {
                // Set explicitly; a deserialization failure below sets Error, which turns it back
                // to false.
                result.IsSuccess = true;
                // For NullResult the body is never read and Result stays null.
                if (typeof(T) != typeof(NullResult))
                {
                    var contentString = response.Content.ReadAsStringAsync().Result;
                    try
                    {
                        result.Result = applicationJsonorXml == ApplicationXml
                            ? (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(contentString))
                            : JsonSerializeHelper.Deserialize<T>(contentString);
                    }
                    catch (Exception e)
                    {
                        result.Error = $"API call to {apiPath}. Unreadable response content";
                        result.ErrorDetail = $"{e}";
                    }
                }
            }
            else
            {
                result.IsSuccess = false;
                result.StatusCode = response.StatusCode;
                result.ReasonPhrase = response.ReasonPhrase;
                result.Error = $"API call to {apiPath}. StatusCode:{response.StatusCode}";

                // The reason is appended only when it differs from the status name. NotFound with
                // "Not Found" matches once spaces are removed and is skipped, leaving "API call to
                // x. StatusCode:NotFound". A phrase such as "Quota exceeded" is appended as
                // ",Reason: Quota exceeded".
                if (!string.IsNullOrEmpty(response.ReasonPhrase)  
                    && response.StatusCode.ToString() != response.ReasonPhrase
                    && response.StatusCode.ToString() != response.ReasonPhrase.Replace(" ", ""))
                    result.Error += ",Reason: " + response.ReasonPhrase;
                // The error body is kept as-is in ErrorDetail; an empty body leaves ErrorDetail
                // null.
                var contentString = response.Content.ReadAsStringAsync().Result;
                if (!string.IsNullOrEmpty(contentString))
                    result.ErrorDetail = "Content: " + contentString;
            }
         
            return result;
        }


        /// <summary>
        /// Resolves apiPath against the override URL when one is given, otherwise against the base
        /// URI, using standard Uri rules. Base path /api/ plus items gives /api/items, but /api
        /// without the trailing slash gives /items. An absolute apiPath replaces the base entirely.
        /// </summary>
        Uri GetUri(string apiPath, string baseUrl)
        {            
            return new Uri(string.IsNullOrEmpty(baseUrl) ? _baseUri : new Uri(baseUrl) , apiPath);          
        }

        /// <summary>
        /// When client info exists, the caller's list is edited in place, or created if null. It
        /// then ends with exactly one ClientVersion, ClientEnv and AgentNm entry each, replacing
        /// any the caller passed.
        /// </summary>
        void UpdateRequestHeaders(HttpRequestMessage request, List<HeaderValue> headers)
        {
            if (_clientInfo != null)
            {
                if (headers == null)
                    headers = new List<HeaderValue>();
                if (headers.Exists(h => h.Name.Equals(HttpHeaderNameConstants.ClientVersion)))
                    headers.RemoveAll(h => h.Name.Equals(HttpHeaderNameConstants.ClientVersion));
                headers.Add(new HeaderValue(HttpHeaderNameConstants.ClientVersion, _clientInfo.ClientVersion));

                if (headers.Exists(h => h.Name.Equals(HttpHeaderNameConstants.ClientEnv)))
                    headers.RemoveAll(h => h.Name.Equals(HttpHeaderNameConstants.ClientEnv));
                headers.Add(new HeaderValue(HttpHeaderNameConstants.ClientEnv, _clientInfo.ClientEnv));

                if (headers.Exists(h => h.Name.Equals(HttpHeaderNameConstants.ClientAgentName)))
                    headers.RemoveAll(h => h.Name.Equals(HttpHeaderNameConstants.ClientAgentName));
                headers.Add(new HeaderValue(HttpHeaderNameConstants.ClientAgentName, ClientInfo.ClientAgentName));
            }
            if (headers != null)
            {
                foreach (var hv in headers)
                {
                    // A name already on the request is skipped, so the first value listed for a
                    // name wins.
                    if (!request.Headers.Contains(hv.Name)) // hv.Name in request.Headers 
                        request.Headers.Add(hv.Name, hv.Value);
                }
            }
            
            // Gateway clients skip the service header; any other client must have a service id, or
            // the send fails.
            if (!IsGatewayClient)
            {
                if (_serviceId == null)
                    throw new Exception("SPROX ServiceId is required");

                request.Headers.Add(HttpHeaderNameConstants.Sprox_Service, _serviceId);
            }
        }
    }

    /// <summary>
    /// A single request header name and value passed to the Send helpers.
    /// </summary>
    public class HeaderValue
    {
        public HeaderValue(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }
        public string Value { get; set; }

    }

    /// <summary>
    /// Header names sent by ApiClientBaseClass and available to derived clients.
    /// </summary>
    public static class HttpHeaderNameConstants
    {
        public const string Sprox_Service = "Sprox-Service";
        public const string Sprox_Principal_Id = "Sprox-Principal-Id";
        public const string Sprox_Username = "Sprox-Username";

        //client agent header key
        public const string ClientVersion = "ClientVersion";
        public const string ClientEnv = "ClientEnv";
        public const string ClientAgentName = "AgentNm";        
    }
}
