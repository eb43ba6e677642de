/*
 * Sends an HTTP request authenticated with HTTP Basic credentials from a DataSource and turns the
 * result into a CallConsumeApiResponseDTO. CallConsumeApi always asks the private helper for a
 * GET, passing the URL, optional path or query parameters and an optional body object. The helper
 * builds the RestSharp request, blocks on its execution and returns the raw response.
 * CallConsumeApi then copies the success flag, status code, message and body onto the DTO, and
 * turns any thrown exception into a 502 result.
 */
using Domain.Classes;
using ProviderApi.DTO;
using Newtonsoft.Json.Serialization;
using RestSharp;
using RestSharp.Authenticators;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Net;
using System.Threading.Tasks;
using System.Threading;
using System.Globalization;

namespace ProviderApi
{
    public class ConsumeApiWithBasicAuth
    {
        public static async Task<CallConsumeApiResponseDTO> CallConsumeApi(DataSource dataSource, string url, List<ApiGetParam> paramsGetList, Object json = null)
        {
            // Starting as a failure means the exception path returns IsSuccess false without
            // setting it again.
            var callApiResponse = new CallConsumeApiResponseDTO() { IsSuccess = false };
            try
            {
                var clientResponse = ConsumeApiWithBasicAuth.CallApiAndReturnResponse("GET", dataSource.ApiUsername, dataSource.ApiPassword, url, json, paramsGetList);
                int statusCode = (int)clientResponse.StatusCode;

                if (clientResponse.IsSuccessful == false)
                {
                    // A failure with an empty body, such as a transport error, reports
                    // ErrorMessage; otherwise a 404 with body "x" reads "Not Found(x)".
                    callApiResponse.ReturnMessage = String.IsNullOrEmpty(clientResponse.Content) ? clientResponse.ErrorMessage : clientResponse.StatusDescription + "(" + clientResponse.Content + ")";
                }
                else
                {
                    callApiResponse.ReturnMessage = String.IsNullOrEmpty(clientResponse.StatusDescription) ? clientResponse.ErrorMessage : clientResponse.StatusDescription;
                }

                // IsSuccessful is true only for a 2xx status with no transport error; on failure
                // ApiData holds the error body, if any.
                callApiResponse.IsSuccess = clientResponse.IsSuccessful;
                callApiResponse.StatusCode = statusCode;

                callApiResponse.ApiData = clientResponse.Content;
            }
            catch (Exception ex)
            {
                // Any exception, including a null dataSource, is reported as Bad Gateway and
                // leaves ApiData unset.
                callApiResponse.StatusCode = (int)HttpStatusCode.BadGateway;
                callApiResponse.ReturnMessage = ex.Message;
            }

            return callApiResponse;
        }

        private static RestResponse CallApiAndReturnResponse(string method, string username, string password, string url, object json, List<ApiGetParam> paramsGetList)
        {
            // The calling thread's culture is switched to pt-BR before serialization, and this
            // method does not restore it.
            CultureInfo culturePortuguese = CultureInfo.CreateSpecificCulture("pt-BR");
            System.Threading.Thread.CurrentThread.CurrentCulture = culturePortuguese;
            System.Threading.Thread.CurrentThread.CurrentUICulture = culturePortuguese;
            using var client = new RestClient { Authenticator = new HttpBasicAuthenticator(username, password) };

            var request = new RestRequest(url);
            request.AddHeader("Content-Type", "application/json; charset=utf-8");

            JsonSerializerSettings jsonSerializerSettings = new JsonSerializerSettings()
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                Formatting = Newtonsoft.Json.Formatting.Indented,
                Culture = culturePortuguese
            };

            if (paramsGetList?.Count > 0)
            {
                foreach (var param in paramsGetList)
                {
                    // Type is compared without regard to case: "path" fills a matching {name}
                    // segment in url, and every other value becomes an encoded query-string
                    // parameter.
                    if (param.Type.ToUpper() == "PATH")
                        request.AddParameter(param.Name, param.Value, ParameterType.UrlSegment, true);
                    else
                        request.AddParameter(param.Name, param.Value, ParameterType.QueryString, true);
                }
            }

            if (method.ToUpper() == "POST" || method.ToUpper() == "PUT")
            {
                // The body is parsed from json.ToString() and serialized again as indented JSON.
                dynamic jsonObject = JsonConvert.DeserializeObject<dynamic>(json.ToString(), jsonSerializerSettings);
                string objectJson = JsonConvert.SerializeObject(jsonObject, jsonSerializerSettings);
                // If the serializer produced bare LF line breaks, they are converted to CRLF.
                if (!objectJson.Contains("\r\n"))
                {
                    objectJson = objectJson.Replace("\n", "\r\n");
                }
                request.AddParameter("application/json", objectJson, ParameterType.RequestBody, true);
            }

            RestResponse clientResponse = new RestResponse();

            // Only GET and POST have their own cases, so any other method, PUT included, runs
            // through the GET branch; .Result blocks until the response arrives.
            switch (method.ToUpper())
            {
                case "GET":
                    clientResponse = client.ExecuteGetAsync(request).Result;
                    break;
                case "POST":
                    clientResponse = client.ExecutePostAsync(request).Result;
                    break;
                default:
                    clientResponse = client.ExecuteGetAsync(request).Result;
                    break;
            }

            return clientResponse;
        }
    }
}
