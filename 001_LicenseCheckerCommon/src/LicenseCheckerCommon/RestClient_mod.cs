/*
 * Sends one HTTP request per call through HttpWebRequest and returns the body as text. Public
 * properties hold the settings; the object overloads write JSON into PostData, and every overload
 * ends in MakeRequest(string), which appends its argument to EndPoint. The body is also stored in
 * Response, which getDeserializedData reads.
 */
using System;
using System.Collections.Generic;
using System.Net;

using System.IO;
using System.Net.NetworkInformation;
using Newtonsoft.Json;

namespace LicenseCheckerCommon
{
    public class RestClient
    {
        public string EndPoint { get; set; }
        public HttpVerb Method { get; set; }
        public string ContentType { get; set; }
        public string PostData { get; set; }
        public string Response { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public Dictionary<string, string> CustomHeaders { get; set; }

        public RestClient()
        {
            Init();
        }

        public RestClient(string endpoint)
        {
            Init();
            EndPoint = endpoint;
        }

        public RestClient(string endpoint, HttpVerb method)
        {
            Init();
            EndPoint = endpoint;
            Method = method;
        }

        public RestClient(string endpoint, HttpVerb method, string postData)
        {
            Init();
            EndPoint = endpoint;
            Method = method;
            PostData = postData;
        }

        /// <summary>
        /// Resets endpoint, method, content type, body and headers, but leaves Username, Password
        /// and Response unchanged; each constructor calls it before applying its own arguments.
        /// </summary>
        public void Init()
        {
            EndPoint = "";
            Method = HttpVerb.GET;
            ContentType = "application/json";
            PostData = "";
            CustomHeaders = new Dictionary<string, string>();
        }

        /// <summary>
        /// Reuses whatever PostData is already set, so a body from an earlier call is sent again
        /// unless cleared.
        /// </summary>
        public string MakeRequest()
        {
            return MakeRequest("");
        }

        /// <summary>
        /// A null argument serializes to the text null, which is non-empty, so a body is still
        /// sent.
        /// </summary>
        public string MakeRequest(object postData)
        {
            PostData = JsonConvert.SerializeObject(postData);
            return MakeRequest("");
        }

        public string MakeRequest(object postData, List<string> p_ExcludedProperties, List<Type> p_ExcludedTypes)
        {
            PostData = JsonConvert.SerializeObject(postData);
            return MakeRequest("");
        }

        public string MakeRequestNotNull(object postData, List<Type> p_ExcludedTypes)
        {
            PostData = JsonConvert.SerializeObject(postData);
            return MakeRequest("");
        }

        /// <summary>
        /// Reads Response, which MakeRequest clears first, so after a failed or not-yet-made call
        /// it is null.
        /// </summary>
        public T getDeserializedData<T>()
        {
            return  JsonConvert.DeserializeObject<T>(Response);
        }

        public string MakeRequest(string parameters)
        {
            Response = null;

            // parameters is appended as-is: an EndPoint ending in a slash plus "GetData?id=1"
            // requests .../GetData?id=1.
            var request = (HttpWebRequest)WebRequest.Create(EndPoint + parameters);

            // The HttpVerb member's name becomes the method text, so the default GET sends "GET".
            request.Method = Method.ToString();
            request.ContentLength = 0;
            request.ContentType = ContentType;

            if (!string.IsNullOrEmpty(Username))
            {
                var authInfo = Username + ":" + Password;
                // Example: Username a and Password b give a:b, encoded as YTpi, sent as Basic
                // YTpi; non-ASCII characters become ? under ASCII encoding.
                authInfo = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(authInfo));
                var authHeader = "Basic " + authInfo;
                request.Headers[HttpRequestHeader.Authorization] = authHeader;
            }

            foreach (var header in CustomHeaders)
            {
                request.Headers.Add(header.Key, header.Value);
            }

            if (!String.IsNullOrEmpty(PostData))
            {
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(PostData);
                // Length counts UTF-8 bytes, not characters: the body "è" is one character but two
                // bytes.
                request.ContentLength = bytes.Length;

                using (var writeStream = request.GetRequestStream())
                {
                    writeStream.Write(bytes, 0, bytes.Length);
                }
            }

            using (var response = (HttpWebResponse)request.GetResponse())
            {
                var responseValue = string.Empty;

                // GetResponse throws WebException for error statuses, so this check only catches
                // other non-200 successes such as 204.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    var message = String.Format("Request failed. Received HTTP {0}", response.StatusCode);
                    throw new ApplicationException(message);
                }

                // grab the response
                using (var responseStream = response.GetResponseStream())
                {
                    if (responseStream != null)
                        using (var reader = new StreamReader(responseStream))
                        {
                            responseValue = reader.ReadToEnd();
                        }
                }

                Response = responseValue;

                return responseValue;
            }
        }
    }
}
