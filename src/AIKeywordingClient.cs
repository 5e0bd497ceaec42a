using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ECMCommander.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ECMCommander
{
    /// <summary>
    /// The AI's suggestions for the keywording: field name and value.
    /// </summary>
    public class AIKeywordingResult
    {
        public Dictionary<string, string> Fields { get; set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Asks an inference server for field values for the text of a document.
    /// POST {URL}/keywording with {"text", "pageSeparator", "documentType", "documentTypes", "fields"};
    /// answer {"fields": {"Name": "Wert", ...}}.
    /// </summary>
    public class AIKeywordingClient
    {
        private static readonly HttpClient m_http = new HttpClient { Timeout = TimeSpan.FromMinutes(5) };

        private readonly AIEndpoint m_endpoint;
        private string m_documentType = string.Empty;
        private List<string> m_documentTypes = new List<string>();
        private List<string> m_fields = new List<string>();

        public AIKeywordingClient(AIEndpoint endpoint)
        {
            m_endpoint = endpoint;
        }

        /// <summary>Base URL of the inference server from the settings.</summary>
        public static string GetInferenceBaseUrl()
        {
            ECMCommanderConfig config = Program.Config;
            return config != null && !string.IsNullOrWhiteSpace(config.InferenceBaseUrl) ? config.InferenceBaseUrl : new ECMCommanderConfig().InferenceBaseUrl;
        }

        /// <summary>Path of the split endpoint for a scenario (Lebenslauf, Fahrzeugdokumente, else receipts).</summary>
        public static string ResolveScenarioEndpointLocal(string scenario)
        {
            switch (scenario)
            {
                case "Lebenslauf": return "/split/cv";
                case "Fahrzeugdokumente": return "/split/vehicle";
                default: return "/split/belege";
            }
        }

        /// <summary>The chosen document type (empty = the AI chooses).</summary>
        public void SetDocumentType(string documentType)
        {
            m_documentType = documentType ?? string.Empty;
        }

        public void SetDocumentTypes(IEnumerable<string> documentTypes)
        {
            m_documentTypes = documentTypes.Where(t => !string.IsNullOrEmpty(t)).ToList();
        }

        /// <summary>The fields to find values for.</summary>
        public void SetFields(IEnumerable<string> fields)
        {
            m_fields = fields.Where(f => !string.IsNullOrEmpty(f)).ToList();
        }

        public async Task<AIKeywordingResult> QueryDocument(string text, string pageSeparator)
        {
            string url = (m_endpoint != null && !string.IsNullOrWhiteSpace(m_endpoint.AIEndpointURL) ? m_endpoint.AIEndpointURL : GetInferenceBaseUrl()).TrimEnd('/') + "/keywording";
            string request = JsonConvert.SerializeObject(new
            {
                text = text ?? string.Empty,
                pageSeparator = pageSeparator,
                documentType = m_documentType,
                documentTypes = m_documentTypes,
                fields = m_fields
            });

            using (HttpResponseMessage response = await m_http.PostAsync(url, new StringContent(request, Encoding.UTF8, "application/json")).ConfigureAwait(false))
            {
                string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                    throw new InvalidOperationException("HTTP " + (int)response.StatusCode + " von " + url + ": " + body);

                AIKeywordingResult result = new AIKeywordingResult();
                JObject fields = JObject.Parse(body)["fields"] as JObject;
                if (fields != null)
                    foreach (JProperty field in fields.Properties())
                        result.Fields[field.Name] = field.Value.Type == JTokenType.Null ? string.Empty : field.Value.ToString();
                return result;
            }
        }
    }
}
