// Plain stand-in of the local AI inference server that the keywording form asks through
// AIKeywordingClient: POST <base URL>/keywording with {"text", "pageSeparator", "documentType",
// "documentTypes", "fields"} answers {"fields": {"Name": "Wert", ...}}. It reads the values from
// the text sent: a field's value is the rest of the line after "<field>:" in it; a field the text
// does not name is left out. Runs in process (new InferenceServer(url)) or as a program
// (AIInference.exe [base URL]; without one the program's default InferenceBaseUrl).
using System;
using System.IO;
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

        private static void Answer(HttpListenerContext context)
        {
            int status = 200;
            string answer;
            try
            {
                string path = context.Request.Url.AbsolutePath.TrimEnd('/');
                if (context.Request.HttpMethod != "POST" || !path.EndsWith("/keywording", StringComparison.OrdinalIgnoreCase))
                {
                    status = 404;
                    answer = new JObject { ["error"] = "Unbekannter Endpunkt: " + context.Request.HttpMethod + " " + path }.ToString();
                }
                else
                {
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        body = reader.ReadToEnd();
                    answer = Keywording(JObject.Parse(body)).ToString();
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
            string text = (string)request["text"] ?? string.Empty;
            var fields = new JObject();
            foreach (JToken field in (JArray)request["fields"] ?? new JArray())
            {
                string name = (string)field;
                Match m = Regex.Match(text, Regex.Escape(name) + @"\s*:[ \t]*([^\r\n\f]*)", RegexOptions.IgnoreCase);
                if (m.Success && m.Groups[1].Value.Trim().Length > 0)
                    fields[name] = m.Groups[1].Value.Trim();
            }
            return new JObject { ["fields"] = fields };
        }
    }
}
