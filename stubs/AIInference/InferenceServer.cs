// Plain stand-in of the local AI inference server that the keywording form asks through
// AIKeywordingClient: POST <base URL>/keywording with {"text", "pageSeparator", "documentType",
// "documentTypes", "fields"} answers {"fields": {"Name": "Wert", ...}}. It reads the values from
// the text sent: a field's value is the rest of the line after "<field>:" in it; a field the text
// does not name is left out. The split dialog posts its pages ({"ecmDocTypes", "ecmFieldNames",
// "pages": [{"pageIndex", "barcodes": [{"type", "value"}], "ocr", "isBlank", ...}]}) to
// /split/belege, /split/cv or /split/vehicle and gets {"learning_id", "pages": [{"page_ids",
// "doctype", "metadata"}]}: the pages that are not blank, a page with a barcode starting a
// document; a document's text (OCR and barcode values) gives its fields as above and the first
// document type it names. POST /training/manual takes the corrections after a split (kept in
// Training). Runs in process (new InferenceServer(url)) or as a program (AIInference.exe [base
// URL]; without one the program's default InferenceBaseUrl).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace AIInference
{
    public class InferenceServer : IDisposable
    {
        private readonly HttpListener m_listener = new HttpListener();

        /// <summary>Listens at baseUrl (e.g. http://localhost:8765) until disposed.</summary>
        public InferenceServer(string baseUrl)
        {
            BaseUrl = baseUrl.TrimEnd('/');
            m_listener.Prefixes.Add(BaseUrl + "/");
            m_listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "AIInference" }.Start();
        }

        public string BaseUrl { get; }

        /// <summary>The corrections posted to /training/manual, in order.</summary>
        public List<JObject> Training { get; } = new List<JObject>();

        public void Dispose()
        {
            m_listener.Close();
        }

        public static void Main(string[] args)
        {
            using (var server = new InferenceServer(args.Length > 0 ? args[0] : "http://127.0.0.1:8765"))
            {
                Console.WriteLine("AI-Inferenz-Stand-in unter " + server.BaseUrl);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        private void Listen()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = m_listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            int status = 200;
            string answer;
            try
            {
                string path = context.Request.Url.AbsolutePath.TrimEnd('/');
                // the route below the base URL
                string route = path.Substring(new Uri(BaseUrl).AbsolutePath.TrimEnd('/').Length);
                string body;
                using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    body = reader.ReadToEnd();
                if (context.Request.HttpMethod == "POST" && path.EndsWith("/keywording", StringComparison.OrdinalIgnoreCase))
                    answer = Keywording(JObject.Parse(body)).ToString();
                else if (context.Request.HttpMethod == "POST" && Regex.IsMatch(route, "^/split/(belege|cv|vehicle)$", RegexOptions.IgnoreCase))
                    answer = Split(JObject.Parse(body)).ToString();
                else if (context.Request.HttpMethod == "POST" && string.Equals(route, "/training/manual", StringComparison.OrdinalIgnoreCase))
                {
                    JObject training = JObject.Parse(body);
                    lock (Training)
                        Training.Add(training);
                    answer = new JObject { ["learning_id"] = training["learning_id"], ["groups"] = ((JArray)training["groups"])?.Count ?? 0 }.ToString();
                }
                else
                {
                    status = 404;
                    answer = new JObject { ["error"] = "Unbekannter Endpunkt: " + context.Request.HttpMethod + " " + path }.ToString();
                }
            }
            catch (Exception ex)
            {
                status = 400;
                answer = new JObject { ["error"] = ex.Message }.ToString();
            }
            byte[] bytes = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        /// <summary>The values of the asked fields that the text names.</summary>
        private static JObject Keywording(JObject request)
        {
            return new JObject { ["fields"] = Fields((string)request["text"] ?? string.Empty, request["fields"]) };
        }

        /// <summary>The values that the text gives for the named fields.</summary>
        private static JObject Fields(string text, JToken names)
        {
            var fields = new JObject();
            foreach (JToken field in (JArray)names ?? new JArray())
            {
                string name = (string)field;
                Match m = Regex.Match(text, Regex.Escape(name) + @"\s*:[ \t]*([^\r\n\f]*)", RegexOptions.IgnoreCase);
                if (m.Success && m.Groups[1].Value.Trim().Length > 0)
                    fields[name] = m.Groups[1].Value.Trim();
            }
            return fields;
        }

        /// <summary>The documents of the pages sent: a page with a barcode starts one, blank pages belong to none.</summary>
        private static JObject Split(JObject request)
        {
            var groups = new List<List<JToken>>();
            foreach (JToken page in (JArray)request["pages"] ?? new JArray())
            {
                if ((bool?)page["isBlank"] == true)
                    continue;
                if (groups.Count == 0 || ((JArray)page["barcodes"])?.Count > 0)
                    groups.Add(new List<JToken>());
                groups[groups.Count - 1].Add(page);
            }
            var documents = new JArray();
            foreach (List<JToken> group in groups)
            {
                string text = string.Join("\n", group.SelectMany(p => new[] { (string)p["ocr"] ?? string.Empty }
                    .Concat(((JArray)p["barcodes"] ?? new JArray()).Select(b => (string)b["value"]))));
                documents.Add(new JObject
                {
                    ["page_ids"] = new JArray(group.Select(p => p["pageIndex"])),
                    ["doctype"] = ((JArray)request["ecmDocTypes"] ?? new JArray()).Select(t => (string)t).FirstOrDefault(t => text.IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0),
                    ["metadata"] = Fields(text, request["ecmFieldNames"])
                });
            }
            return new JObject { ["learning_id"] = Guid.NewGuid().ToString("N"), ["pages"] = documents };
        }
    }
}
