/*
 * Gets a bearer token by posting JSON credentials to a data source's token endpoint, then calls an
 * API with that token and returns the outcome as a response DTO. CallConsumeApi drives the flow.
 * GetBearerTokenApi gets the token and GetTokenFromJson pulls it out of the login reply.
 * CallApiAndReturnResponse builds and sends the RestSharp request. A new token is fetched on every
 * call, and nothing is shared between calls.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RestSharp;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Text;
using Domain.Classes;
using ProviderApi.DTO;
using Dapper;

namespace ProviderApi
{
    public class ConsumeApiWithBearerToken
    {
        public static async Task<CallConsumeApiResponseDTO> CallConsumeApi(DataSource dataSource, 
            string url, List<ApiGetParam> paramsGetList, object json = null)
        {
            var callResult = new CallConsumeApiResponseDTO() { IsSuccess = false };

            // This call sits outside the try block, so a rejected login
            // (UnauthorizedAccessException) or a network failure reaches the caller instead of
            // becoming a 502 result.
            var jsonToken = await GetBearerTokenApi(
                dataSource.ApiUrlToken, dataSource.ApiUsername, dataSource.ApiPassword);

            try
            {
                var response = CallApiAndReturnResponse("GET", jsonToken, url, paramsGetList, json);

                var statusCode = (int)response.StatusCode;
                var messageHttp = response.StatusDescription;

                if (!response.IsSuccessful)
                {
                    messageHttp = string.IsNullOrEmpty(response.Content) ? response.ErrorMessage : response.Content;
                }

                callResult.IsSuccess = response.IsSuccessful;
                // On failure the server's error body is reported; StatusDescription is empty when
                // no HTTP response arrived, so the transport error message is reported instead.
                callResult.ReturnMessage =
                    string.IsNullOrEmpty(messageHttp) ? response.ErrorMessage : messageHttp;
                callResult.StatusCode = statusCode;

                // Content is copied on failure too, as the error detail.
                callResult.ApiData = response.Content;
            }
            catch (Exception e)
            {
                // Any exception while sending or reading the request is reported as 502 Bad
                // Gateway with the exception text. IsSuccess keeps its initial false.
                callResult.StatusCode = (int)HttpStatusCode.BadGateway;
                callResult.ReturnMessage = e.Message;
            }

            return callResult;
        }

        private static RestResponse CallApiAndReturnResponse(string method, string token, string url, 
            List<ApiGetParam> paramsGetList, object json)
        {
            using var client = new RestClient();
            var request = new RestRequest(url);
            request.AddHeader("Authorization", "Bearer " + token);
            request.AddHeader("Content-Type", "application/json; charset=utf-8");

            var settingsJson = new JsonSerializerSettings() { 
                ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
                , Formatting = Formatting.Indented
            };

            if (paramsGetList?.Count > 0)
            {
                foreach (var param in paramsGetList)
                {
                    // A PATH type, in any case, fills a {name} placeholder in the URL; every other
                    // type is added to the query string. For example, Name "id", Value "7", Type
                    // "path" turns "items/{id}" into "items/7".
                    if (param.Type.ToUpper() == "PATH")
                    {
                        request.AddParameter(param.Name, param.Value, ParameterType.UrlSegment);
                    }
                    else
                    {
                        request.AddParameter(param.Name, param.Value, ParameterType.QueryString);
                    }
                }
            }

            if (method.ToUpper() == "POST" || method.ToUpper() == "PUT")
            {
                // Reparses json.ToString() and writes it back out with indentation.
                var stringjson = JsonConvert.SerializeObject(
                    JsonConvert.DeserializeObject<Object>(json.ToString(), settingsJson), settingsJson);

                // Line breaks written as a bare "\n" are widened to "\r\n". Output that already
                // holds "\r\n" is left unchanged.
                if (!stringjson.Contains("\r\n"))
                {
                    stringjson = stringjson.Replace("\n", "\r\n");
                }
                request.AddJsonBody(stringjson, "application/json");
            }

            var result = new RestResponse();

            // Only GET and POST have their own branch; any other method name falls to the GET
            // default.
            switch (method.ToUpper())
            {
                case "GET":
                    result = client.ExecuteGetAsync(request).Result;
                    break;
                case "POST":
                    result = client.ExecutePostAsync(request).Result;
                    break;
                default:
                    result = client.ExecuteGetAsync(request).Result;
                    break;
            }

            return result;
        }

        public static async Task<string> GetBearerTokenApi(string clientApiUrlAut, string username, string password)
        {
            string result = string.Empty;

            using HttpClient client = new HttpClient();
            var auth = new { username, password };

            if (!clientApiUrlAut.ToUpper().Contains("HTTP"))
            {
                clientApiUrlAut = "http://" + clientApiUrlAut;
            }

            var jsonAuth = new StringContent(JsonConvert.SerializeObject(auth), Encoding.UTF8, "application/json");

            using (var response = await client.PostAsync(clientApiUrlAut, jsonAuth))
            {
                if (response.IsSuccessStatusCode)
                {
                    result = GetTokenFromJson(response.Content.ReadAsStringAsync().Result);
                }
                else
                {
                    // A non-success status throws with the response body as the message.
                    throw new UnauthorizedAccessException(response.Content.ReadAsStringAsync().Result);
                }

                return result;
            }
        }

        private static string GetTokenFromJson(string json)
        {
            string result = string.Empty;

            // A reply containing "token" in any case is read as a JSON object with a Token
            // property. Any other reply is returned unchanged as the token itself. If parsing
            // fails, the error is written to the console and an empty string is returned.
            if (json.ToLower().Contains("token"))
            {
                try
                {
                    var deserializeJson = JsonConvert.DeserializeObject<Object>(json);

                    result = JsonConvert.DeserializeObject<TokenLogin>(json).Token;
                }
                catch (Exception e)
                {
                    Console.WriteLine("GetTokenFromJson(jsonToken): " + e.Message);
                }
            }
            else
            {
                result = json;
            }

            return result;
        }

        public class TokenLogin
        {
            public string Token { get; set; }
        }
    }
}
