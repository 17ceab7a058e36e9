/*
 * Runs an example client against the echo server whose base URI is the first argument, and prints
 * the result of each call in turn. ExampleApiClient ties every call to a fixed API path. Print
 * writes the status fields of any result and, for JSON echoes only, the echoed client headers,
 * method, path and body. The XML call also goes through Print, but its echo fields are written in
 * Main because Print only unpacks BaseResult<Echo>. The last call uses a path outside /api/, so
 * the server answers 404 and only the error fields are printed.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Brimerel.Adapt.BaseModel;
using Brimerel.ApiClientBase;
using Newtonsoft.Json.Linq;

namespace Brimerel.Example
{
    /// <summary>
    /// What the REST stub echoes for each request under /api/.
    /// </summary>
    public class Echo
    {
        public string Method { get; set; }
        public string Path { get; set; }
        /// <summary>
        /// Filled from the echoed "headers" object and keyed by header name; Print looks up four
        /// names here and shows "(none)" for any that are absent.
        /// </summary>
        public Dictionary<string, string> Headers { get; set; }
        public JToken Body { get; set; }
    }

    /// <summary>
    /// What the REST stub answers in XML for each request under /api/xml/.
    /// </summary>
    [XmlRoot("echo")]
    public class XmlEcho
    {
        /// <summary>
        /// The element names match the lowercase elements that the XML echo writes under its "echo"
        /// root.
        /// </summary>
        [XmlElement("method")] public string Method { get; set; }
        [XmlElement("path")] public string Path { get; set; }
        [XmlElement("accept")] public string Accept { get; set; }
    }

    public class Item
    {
        public string ItemName { get; set; }
        public int Count { get; set; }
    }

    public class ExampleApiClient : ApiClientBaseClass
    {
        /// <summary>
        /// Every request from this client carries the service id "example-service" and this fixed
        /// ClientInfo, which Print shows as the echoed Sprox-Service, ClientVersion and ClientEnv
        /// headers.
        /// </summary>
        public ExampleApiClient(string baseUri)
            : base(baseUri, "example-service", new ClientInfo { ClientVersion = "1.0.0", ClientEnv = "DEV" })
        {
        }

        public BaseResult<Echo> AddItem(Item item) => SendPostRequest<Echo>(item, "api/items");
        public BaseResult<Echo> UpdateItem(Item item) => SendPutRequest<Echo>(item, "api/items/1");
        public BaseResult<Echo> GetItem() => SendGetRequest<Echo>("api/items/1?view=full");
        public BaseResult<Echo> DeleteItem() => SendDeleteRequest<Echo>("api/items/1");
        /// <summary>
        /// Uses the XML GET so the answer is read into XmlEcho; the path starts with api/xml/, so
        /// the server answers in XML.
        /// </summary>
        public BaseResult<XmlEcho> GetC4S() => SendGetRequestforC4S<XmlEcho>("api/xml/c4s/status");
        /// <summary>
        /// This path has no api/ prefix, so the server answers 404 and the result carries Error and
        /// ErrorDetail instead of a Result.
        /// </summary>
        public BaseResult<Echo> GetMissing() => SendGetRequest<Echo>("missing/path");
    }

    static class Program
    {
        static void Main(string[] args)
        {
            // Running with no argument throws IndexOutOfRangeException here.
            var client = new ExampleApiClient(args[0]);
            var item = new Item { ItemName = "sample", Count = 2 };
            Print("POST", client.AddItem(item));
            Print("PUT", client.UpdateItem(item));
            Print("GET", client.GetItem());
            Print("DELETE", client.DeleteItem());
            var status = client.GetC4S();
            Print("C4S GET", status);
            // Result is null when the call failed, so the XML fields are written only on success.
            if (status.Result != null)
                Console.WriteLine($"  echoed {status.Result.Method} {status.Result.Path} in XML, Accept: {status.Result.Accept}");
            Print("GET missing", client.GetMissing());
        }

        static void Print(string call, BaseResultRoot result)
        {
            Console.WriteLine($"{call}: IsSuccess={result.IsSuccess} StatusCode={result.StatusCode} Error={result.Error} ErrorDetail={result.ErrorDetail}");
            // The cast gives null for any other result type, such as BaseResult<XmlEcho>, and
            // Result is null on failure; in both cases only the status line is printed.
            var echo = (result as BaseResult<Echo>)?.Result;
            if (echo == null)
                return;
            foreach (var name in new[] { "ClientVersion", "ClientEnv", "AgentNm", "Sprox-Service" })
                Console.WriteLine($"  {name}: {(echo.Headers.TryGetValue(name, out var value) ? value : "(none)")}");
            Console.WriteLine($"  echoed {echo.Method} {echo.Path} body: {echo.Body?.ToString(Newtonsoft.Json.Formatting.None)}");
        }
    }
}
