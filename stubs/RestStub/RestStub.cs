// A stand-in for the REST back end, not the real service: it answers on a loopback prefix and
// echoes each request under /api/xml/ as XML and elsewhere under /api/ as JSON, so that API clients can
// be run and tested here.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace RestStub
{
    public static class RestStubServer
    {
        /// <summary>
        /// Starts answering on the prefix, e.g. "http://127.0.0.1:5080/", until the listener is stopped.
        /// </summary>
        public static HttpListener Start(string prefix)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try
                    {
                        Answer(listener.GetContext());
                    }
                    catch (Exception)
                    {
                        // Stop ends GetContext with an exception, and the loop with it; a request whose
                        // answer fails is left unanswered.
                    }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            string text;
            if (request.Url.AbsolutePath.StartsWith("/api/xml/"))
            {
                text = new XElement("echo",
                    new XElement("method", request.HttpMethod),
                    new XElement("path", request.Url.PathAndQuery),
                    new XElement("accept", request.Headers["Accept"])).ToString();
                context.Response.ContentType = "application/xml";
            }
            else if (request.Url.AbsolutePath.StartsWith("/api/"))
            {
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                var headers = new JObject();
                foreach (string name in request.Headers.AllKeys)
                    headers[name] = request.Headers[name];
                text = new JObject
                {
                    ["method"] = request.HttpMethod,
                    ["path"] = request.Url.PathAndQuery,
                    ["headers"] = headers,
                    ["body"] = body.Length == 0 ? JValue.CreateNull() : JToken.Parse(body)
                }.ToString();
                context.Response.ContentType = "application/json";
            }
            else
            {
                context.Response.StatusCode = 404;
                text = "No such path: " + request.Url.AbsolutePath;
            }
            var bytes = Encoding.UTF8.GetBytes(text);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        static void Main(string[] args)
        {
            Start(args[0]);
            Console.WriteLine("RestStub listening on " + args[0] + "; stop it with Ctrl+C");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
