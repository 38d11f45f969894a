/*
 * A static client for an identity-verification web API. Each public method writes an organization
 * id, API key, policy and usually a service type onto the caller's request object. It then
 * serializes the request with Json.NET, sends it through one shared HttpClient, and reads the
 * response body into a method-specific root type. The verify methods POST to the attribute-query
 * endpoint and also attach the host's IPv4 address and a JSON output format. The quiz methods POST
 * to start a quiz and PUT answers to the same base URL plus a request id. Each sandbox and
 * production pair differs only in credentials and in the type the response is read into.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SymeVel.ModelsQuiz;
using TemplateApp.Models;

namespace TemplateApp.WebClients
{
    public static class SharedLexisNexisClient
    {
        /// <summary>
        /// One instance serves every call, so its default headers are shared. Everything specific
        /// to a call goes on its own HttpRequestMessage.
        /// </summary>
        static HttpClient client = new HttpClient();
        /// <summary>
        /// The host comes from the TEMPLATEAPP_IDENTITY_URL environment variable when it is set,
        /// with any trailing "/" trimmed so the path joins with a single slash. Otherwise a
        /// built-in host is used. The variable is read once, when the class is first used.
        /// </summary>
        static readonly string _instantVerifyBaseUrl = (Environment.GetEnvironmentVariable("TEMPLATEAPP_IDENTITY_URL")?.TrimEnd('/') ?? "https://h-api.online-metrix.net") + "/api/attribute-query";
        /// <summary>
        /// This URL ends with "/", so InstantIdQuizAnswers appends the request id directly.
        /// </summary>
        static readonly string _instantIdQandABaseUrl = (Environment.GetEnvironmentVariable("TEMPLATEAPP_IDENTITY_URL")?.TrimEnd('/') ?? "https://h-api.online-metrix.net") + "/authentication/v1/iidqa/";
        /// <summary>
        /// Methods named Sandbox use the sandbox pair, and the other verify and quiz methods use
        /// the production pair. InstantIdQuizAnswers picks the pair by pProd, while the CYROTOR
        /// call sets its own values inline.
        /// </summary>
        static readonly string _prodOrgId = "YOUR_PROD_ORG_ID";
        static readonly string _prodApiKey = "YOUR_PROD_API_KEY";
        static readonly string _sandboxOrgId = "YOUR_SANDBOX_ORG_ID";
        static readonly string _sandboxApiKey = "YOUR_SANDBOX_API_KEY";
        /// <summary>
        /// The plain and SSN4 verify calls use the same endpoint and differ only by this policy
        /// string.
        /// </summary>
        static readonly string _instantVerifyPolicy = "instant_verify";
        static readonly string _instantVerifySsn4Policy = "instant_verify_SSN4";
        static readonly string _instantIdQandAPolicy = "authquiz";
        /// <summary>
        /// Reset then add keeps the Accept header at exactly one JSON entry. Only the first call
        /// changes the shared headers, under a lock, so calls running at once only read them.
        /// </summary>
        static void SetDefaultHeaders()
        {
            lock (client)
            {
                if (client.DefaultRequestHeaders.Accept.Count == 1) return;
                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            }
        }
        /// <summary>
        /// Overwrites org_id, api_key, policy, service_type, input_ip_address and output_format on
        /// the request it is given, so the caller's object changes too.
        /// </summary>
        public static async Task<InstantVerifyRootSandbox> InstantVerifySandbox(LexisNexisInstantVerifyRequest request)
        {
            InstantVerifyRootSandbox output = null;
            request.org_id = _sandboxOrgId;
            request.api_key = _sandboxApiKey;
            request.policy = _instantVerifyPolicy;
            request.service_type = "basic";
            string ip_address = "";
            try
            {
                // Resolves the device's own host name and keeps the last IPv4 address in the list.
                // If resolution throws, the address stays empty and the request is still sent.
                var host = Dns.GetHostEntry(Dns.GetHostName());
                foreach (var ip in host.AddressList)
                {
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        ip_address = ip.ToString();
                    }
                }
            }
            catch { }

            request.input_ip_address = ip_address;

            request.output_format = "json";

            var inputData = JsonConvert.SerializeObject(request);
            using (var content = new StringContent(inputData, Encoding.UTF8, "application/json"))
            {                
                // Ensures the shared Accept header is set before the first request goes out.
                SetDefaultHeaders();
                HttpRequestMessage msg = new HttpRequestMessage() { Content = content, Method = HttpMethod.Post, RequestUri = new Uri(_instantVerifyBaseUrl) };
                // ConfigureAwait(false) lets the method continue on a pool thread. This means a
                // caller that blocks on the returned task from the UI thread does not deadlock on
                // these awaits.
                var response = await client.SendAsync(msg).ConfigureAwait(false);
                var responseJson = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                // An empty body deserializes to null, and fields missing from the JSON keep their
                // default values.
                output = JsonConvert.DeserializeObject<InstantVerifyRootSandbox>(responseJson);
            }
            return output;
        }
        /// <summary>
        /// The production counterpart of InstantVerifySandbox. It uses the same steps with the
        /// production credentials and the InstantVerifyRoot result type.
        /// </summary>
        public static async Task<InstantVerifyRoot> InstantVerify(LexisNexisInstantVerifyRequest request)
        {
            InstantVerifyRoot output = null;
            request.org_id = _prodOrgId;
            request.api_key = _prodApiKey;
            request.policy = _instantVerifyPolicy;
            request.service_type = "basic";         
            string ip_address = "";
            try
            {
                var host = Dns.GetHostEntry(Dns.GetHostName());
                foreach (var ip in host.AddressList)
                {
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        ip_address = ip.ToString();
                    }
                }
            }
            catch { }

            request.input_ip_address = ip_address;

            request.output_format = "json";

            var inputData = JsonConvert.SerializeObject(request);           
            using (var content = new StringContent(inputData, Encoding.UTF8, "application/json"))
            {
                SetDefaultHeaders();
                HttpRequestMessage msg = new HttpRequestMessage() { Content = content, Method = HttpMethod.Post, RequestUri = new Uri(_instantVerifyBaseUrl) };
                var response = await client.SendAsync(msg).ConfigureAwait(false);
                var responseJson = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                output = JsonConvert.DeserializeObject<InstantVerifyRoot>(responseJson);
            }
            return output;
        }
        /// <summary>
        /// The same flow as the plain verify call, but with the SSN4 policy and the Ssn4 request
        /// type.
        /// </summary>
        public static async Task<InstantVerifyLast4SsnRootSandbox> InstantVerifyLast4SsnSandbox(LexisNexisInstantVerifySsn4Request request)
        {
            InstantVerifyLast4SsnRootSandbox output = null;
            request.org_id = _sandboxOrgId;
            request.api_key = _sandboxApiKey;
            request.policy = _instantVerifySsn4Policy;
            request.service_type = "basic";
            string ip_address = "";
            try
            {
                var host = Dns.GetHostEntry(Dns.GetHostName());
                foreach (var ip in host.AddressList)
                {
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        ip_address = ip.ToString();
                    }
                }
            }
            catch { }

            request.input_ip_address = ip_address;

            request.output_format = "json";

            var inputData = JsonConvert.SerializeObject(request);
            using (var content = new StringContent(inputData, Encoding.UTF8, "application/json"))
            {
                SetDefaultHeaders();
                HttpRequestMessage msg = new HttpRequestMessage() { Content = content, Method = HttpMethod.Post, RequestUri = new Uri(_instantVerifyBaseUrl) };
                var response = await client.SendAsync(msg).ConfigureAwait(false);
                var responseJson = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                output = JsonConvert.DeserializeObject<InstantVerifyLast4SsnRootSandbox>(responseJson);
            }
            return output;
        }
        public static async Task<InstantVerifyLast4SsnRoot> InstantVerifyLast4Ssn(LexisNexisInstantVerifySsn4Request request)
        {
            InstantVerifyLast4SsnRoot output = null;
            request.org_id = _prodOrgId;
            request.api_key = _prodApiKey;
            request.policy = _instantVerifySsn4Policy;
            request.service_type = "basic";
            string ip_address = "";
            try
            {
                var host = Dns.GetHostEntry(Dns.GetHostName());
                foreach (var ip in host.AddressList)
                {
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        ip_address = ip.ToString();
                    }
                }
            }
            catch { }

            request.input_ip_address = ip_address;

            request.output_format = "json";

            var inputData = JsonConvert.SerializeObject(request);
            using (var content = new StringContent(inputData, Encoding.UTF8, "application/json"))
            {                
                
                SetDefaultHeaders();
                HttpRequestMessage msg = new HttpRequestMessage() { Content = content, Method = HttpMethod.Post, RequestUri = new Uri(_instantVerifyBaseUrl) };
                var response = await client.SendAsync(msg).ConfigureAwait(false);
                var responseJson = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                output = JsonConvert.DeserializeObject<InstantVerifyLast4SsnRoot>(responseJson);
            }
            return output;
        }
        /// <summary>
        /// Starts a quiz. Unlike the verify calls, it sets no IP address or output format.
        /// </summary>
        public static async Task<AuthQuizRootSandbox> InstantIdQuizVersionOneSandbox(LexisNexisInstantIdQandARequest request)
        {
            AuthQuizRootSandbox output = null;
            request.org_id = _sandboxOrgId;
            request.api_key = _sandboxApiKey;
            request.service_type = "basic";
            request.policy = _instantIdQandAPolicy;
            var inputData = JsonConvert.SerializeObject(request);
            using (var content = new StringContent(inputData, Encoding.UTF8, "application/json"))
            {                
                SetDefaultHeaders();
                HttpRequestMessage msg = new HttpRequestMessage() { Content = content, Method = HttpMethod.Post, RequestUri = new Uri(_instantIdQandABaseUrl) };
                var response = await client.SendAsync(msg).ConfigureAwait(false);
                var responseJson = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                output = JsonConvert.DeserializeObject<AuthQuizRootSandbox>(responseJson);
            }
            return output;
        }
        public static async Task<AuthQuizRootProduction> InstantIdQuizVersionOneProduction(LexisNexisInstantIdQandARequest request)
        {
            AuthQuizRootProduction output = null;
            request.org_id = _prodOrgId;
            request.api_key = _prodApiKey;
            request.service_type = "basic";
            request.policy = _instantIdQandAPolicy;
            var inputData = JsonConvert.SerializeObject(request);
            using (var content = new StringContent(inputData, Encoding.UTF8, "application/json"))
            {
                
                SetDefaultHeaders();
                HttpRequestMessage msg = new HttpRequestMessage() { Content = content, Method = HttpMethod.Post, RequestUri = new Uri(_instantIdQandABaseUrl) };
                var response = await client.SendAsync(msg).ConfigureAwait(false);
                var responseJson = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                output = JsonConvert.DeserializeObject<AuthQuizRootProduction>(responseJson);
            }
            return output;
        }
        /// <summary>
        /// pProd defaults to true. The sandbox pair is written first and replaced by the production
        /// pair unless pProd is false. service_type is not set here.
        /// </summary>
        public static async Task<AuthQuizRootAnswersResponse> InstantIdQuizAnswers(LexisNexisInstantIdQandARequestAnswers request, string pRequestId, bool pProd = true)
        {
            AuthQuizRootAnswersResponse output = null;
            request.org_id = _sandboxOrgId;
            request.api_key = _sandboxApiKey;
            if (pProd)
            {
                request.org_id = _prodOrgId;
                request.api_key = _prodApiKey;
            }            
            request.policy = _instantIdQandAPolicy;

            var inputData = JsonConvert.SerializeObject(request);
            using (var content = new StringContent(inputData, Encoding.UTF8, "application/json"))
            {                
                SetDefaultHeaders();
                // Uses PUT rather than POST. The URL is the quiz base followed directly by
                // pRequestId.
                HttpRequestMessage msg = new HttpRequestMessage() { Content = content, Method = HttpMethod.Put, RequestUri = new Uri(_instantIdQandABaseUrl + pRequestId) };
                var response = await client.SendAsync(msg).ConfigureAwait(false);
                var responseJson = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                output = JsonConvert.DeserializeObject<AuthQuizRootAnswersResponse>(responseJson);
            }
            return output;
        }
        /// <summary>
        /// Uses its own org id, API key and "IV_CYROTOR" policy written inline instead of the
        /// shared fields. Otherwise it follows the same steps as the other verify calls.
        /// </summary>
        public static async Task<InstantVerifyCYROTORRootProduction> InstantVerifyCYROTORProduction(LexisNexisInstantVerifyCYROTORRequest request)
        {
            InstantVerifyCYROTORRootProduction output = null;
            request.org_id = "YOUR_CYROTOR_ORG_ID";
            request.api_key = "YOUR_CYROTOR_API_KEY";
            request.policy = "IV_CYROTOR";
            request.service_type = "basic";
            string ip_address = "";
            try
            {
                var host = Dns.GetHostEntry(Dns.GetHostName());
                foreach (var ip in host.AddressList)
                {
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        ip_address = ip.ToString();
                    }
                }
            }
            catch { }

            request.input_ip_address = ip_address;

            request.output_format = "json";

            var inputData = JsonConvert.SerializeObject(request);
            using (var content = new StringContent(inputData, Encoding.UTF8, "application/json"))
            {
                SetDefaultHeaders();
                HttpRequestMessage msg = new HttpRequestMessage() { Content = content, Method = HttpMethod.Post, RequestUri = new Uri(_instantVerifyBaseUrl)};
                var response = await client.SendAsync(msg).ConfigureAwait(false);
                var responseJson = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                output = JsonConvert.DeserializeObject<InstantVerifyCYROTORRootProduction>(responseJson);
            }
            return output;
        }
    }
}
