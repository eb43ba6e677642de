/*
 * Sends a GET request to a data source's API, with its password in a "token" header, and packs the
 * outcome into a response DTO. CallConsumeApi delegates to the private helper, which builds the
 * request, adds path or query parameters, optionally adds a JSON body and blocks on RestSharp's
 * async call. CallConsumeApi then copies the success flag, message, status code and body into the
 * result, and turns any exception into a 502 result.
 */
using Domain.Classes;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ProviderApi.DTO;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace ProviderApi
{
    public class ConsumeApiWithTokenAuth
    {
        /// <summary>
        /// Always issues a GET; the json argument is passed on but only read for POST or PUT, so the
        /// body branch below is not reached from here.
        /// </summary>
        public static async Task<CallConsumeApiResponseDTO> CallConsumeApi(DataSource dataSource, string url, List<ApiGetParam> paramsGetList, object json = null)
        {
            // IsSuccess starts false, so the catch path reports failure without setting it.
            var result = new CallConsumeApiResponseDTO
            {
                IsSuccess = false
            };
            try
            {
                var response = CallApiAndReturnResponse("GET", dataSource.ApiPassword, url, json, paramsGetList);
                var statusCode = (int)response.StatusCode;

                result.IsSuccess = response.IsSuccessful;
                // The HTTP status description is preferred; when it is null or empty, RestSharp's
                // error message is used instead.
                result.ReturnMessage = string.IsNullOrEmpty(response.StatusDescription) ? response.ErrorMessage : response.StatusDescription;
                result.StatusCode = statusCode;
                // The body is kept on failure too, as the error detail.
                result.ApiData = response.Content;
            }
            catch (Exception exe)
            {
                // Any exception while building or sending the request is reported as 502 Bad
                // Gateway carrying the exception message.
                result.StatusCode = (int)HttpStatusCode.BadGateway;
                result.ReturnMessage = exe.Message;
            }

            return result;
        }

        private static RestResponse CallApiAndReturnResponse(string method, string token, string url, dynamic json,
            List<ApiGetParam> paramsGetList)
        {
            using var client = new RestClient();

            var request = new RestRequest(url);

            // The header is added only when a password is set.
            if (!String.IsNullOrEmpty(token))
                request.AddHeader("token", $"{token}");

            request.AddHeader("Content-Type", "application/json; charset=utf-8");

            var settings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                Formatting = Formatting.Indented
            };

            if (paramsGetList?.Count > 0)
            {
                foreach (var paramGet in paramsGetList)
                {
                    // The type is compared case-insensitively: "path" fills a matching {name}
                    // segment in the url with encoding on, and every other type becomes a query
                    // string parameter.
                    if (paramGet.Type.ToUpper() == "PATH")
                        request.AddParameter(paramGet.Name, paramGet.Value, ParameterType.UrlSegment, true);
                    else
                        request.AddParameter(paramGet.Name, paramGet.Value, ParameterType.QueryString);
                }
            }

            if (method.ToUpper() == "POST" || method.ToUpper() == "PUT")
            {
                // The body is parsed and re-serialized so it is sent as indented JSON.
                dynamic jsonDesserialized = JsonConvert.DeserializeObject(json.ToString(), settings);
                string jsonString = JsonConvert.SerializeObject(jsonDesserialized, settings);

                // Bare LF newlines are changed to CRLF only when the text has no CRLF already.
                if (!jsonString.Contains("\r\n"))
                {
                    jsonString = jsonString.Replace("\n", "\r\n");
                }

                request.AddJsonBody(jsonString, "application/json");
            }

            var response = new RestResponse();
            // Any method other than GET or POST falls through to PUT, and .Result blocks the
            // thread until the call completes.
            switch (method.ToUpper())
            {
                case "GET":
                    response = client.ExecuteGetAsync(request).Result;
                    break;
                case "POST":
                    response = client.ExecutePostAsync(request).Result;
                    break;
                default:
                    response = client.ExecutePutAsync(request).Result;
                    break;
            }
            return response;
        }
    }
}
