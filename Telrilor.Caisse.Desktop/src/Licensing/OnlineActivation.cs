using System;
using System.Configuration;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telrilor.Caisse.Desktop.Licensing
{
    /// <summary>Réponse de l'API d'activation : la clé (Ok, Code), un refus (Error) ou l'échec réseau (NetworkError).</summary>
    public class OnlineActivationResult
    {
        public bool Ok { get; set; }
        public string Code { get; set; }
        public string Error { get; set; }
        public string NetworkError { get; set; }
    }

    /// <summary>
    /// Activation en ligne : POST JSON { order, installCode } sur ActivationApiUrl + "api/activation".
    /// Réponse attendue : { ok, code } ou { ok: false, error }. Appel synchrone (hors thread UI).
    /// </summary>
    public static class OnlineActivation
    {
        public static OnlineActivationResult Activate(string orderRef, string installCode)
        {
            string body;
            try
            {
                string url = (ConfigurationManager.AppSettings["ActivationApiUrl"] ?? "").Trim().TrimEnd('/') + "/api/activation";
                string json = JsonConvert.SerializeObject(new { order = orderRef, installCode });
                using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(20) })
                using (var response = http.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json")).Result)
                    body = response.Content.ReadAsStringAsync().Result;
            }
            catch (Exception ex)
            {
                return new OnlineActivationResult { NetworkError = (ex.InnerException ?? ex).Message };
            }
            try
            {
                var answer = JObject.Parse(body);
                return new OnlineActivationResult { Ok = (bool?)answer["ok"] == true, Code = (string)answer["code"], Error = (string)answer["error"] };
            }
            catch (JsonException)
            {
                return new OnlineActivationResult(); // réponse illisible : message d'échec générique
            }
        }
    }
}
