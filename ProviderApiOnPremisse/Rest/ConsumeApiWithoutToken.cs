/*
 * Posts an object as JSON to a URL with RestSharp, sending no authorization header. It folds the
 * HTTP outcome into a CallConsumeApiResponseDTO. CallConsumeApi always asks for POST, and
 * CallApiAndReturnResponse builds the body and picks the verb.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using ProviderApiOnPremisse.Rest.DTO;
using RestSharp;
using System.Net;
using System.Net.Security;
using static Util.TranslateMessages;

namespace ProviderApiOnPremisse.Rest
{
    public static class ConsumeApiWithoutToken
    {
        /// <summary>
        /// Never returns null: the result starts with IsSuccess false. ReturnMessage holds the
        /// response content, or RestSharp's error text when the content is empty. ApiData is set
        /// only on success, and any thrown exception becomes status 502 with the exception message.
        /// </summary>
        public static async Task<CallConsumeApiResponseDTO?> CallConsumeApi(string url, dynamic dynamicObject)
        {
            CallConsumeApiResponseDTO? result = new CallConsumeApiResponseDTO { IsSuccess = false };

            try
            {
                RestResponse response = CallApiAndReturnResponse("POST", url, dynamicObject);
                var statusCode = (int)response.StatusCode;

                result.IsSuccess = response.IsSuccessful;
                result.ReturnMessage = string.IsNullOrEmpty(response.Content)
                                        ? response.ErrorMessage
                                        : response.Content;
                result.StatusCode = statusCode;

                if (response.IsSuccessful)
                {
                    result.ApiData = response.Content;
                }

            }
            catch (Exception e)
            {
                result.StatusCode = (int)HttpStatusCode.BadGateway;
                result.ReturnMessage = e.Message;
            }

            return result;
        }

        private static RestResponse CallApiAndReturnResponse(string method, string url, dynamic dynamicObject)
        {
            // MaxTimeout is in milliseconds, so 180000 allows three minutes per call.
            var options = new RestClientOptions()
            {
                MaxTimeout = 180000
            };
            using var client = new RestClient(options);

            var request = new RestRequest(url, Method.Get);

            request.AddHeader("Content-Type", "application/json; charset=utf-8");

            var settings = new JsonSerializerSettings
            {
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                Formatting = Formatting.Indented
            };

            // The object is first serialized with default settings, then parsed back and written
            // again, indented, with the settings above. This body is built only for POST and PUT;
            // other verbs send none.
            string body = JsonConvert.SerializeObject(dynamicObject);
            if (method.ToUpper() == "POST" || method.ToUpper() == "PUT")
            {
                var jsonConvertObject = JsonConvert.DeserializeObject<dynamic>(body, settings);

                string input = JsonConvert.SerializeObject(jsonConvertObject, settings);

                // Indented output that contains only "\n" gets "\r\n" line breaks. If any "\r\n"
                // is already present, the text is left unchanged.
                if (!input.Contains("\r\n"))
                {
                    input = input.Replace("\n", "\r\n");
                }

                request.AddJsonBody(input, "application/json");
            }

            var restResponse = new RestResponse();

            // The verb is matched case-insensitively, and anything other than PUT or POST runs as
            // GET. Each call blocks on its task with .Result.
            switch (method.ToUpper())
            {
                case "PUT":
                    restResponse = client.ExecutePutAsync(request).Result;
                    break;
                case "POST":
                    restResponse = client.ExecutePostAsync(request).Result;
                    break;

                default:
                    restResponse = client.ExecuteGetAsync(request).Result;
                    break;
            }

            return restResponse;
        }
    }
}
