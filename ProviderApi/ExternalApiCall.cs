using Domain.Classes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using ProviderApi.DTO;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Threading.Tasks;

namespace ProviderApi
{
    public static class ExternalApiCall
    {
        public static async Task<IEnumerable<dynamic>> CallAndReturnData(string url, List<ApiGetParam> paramsGetList, DataSource dataSource)
        {
            var result = new CallConsumeApiResponseDTO();

            // Unknown TypeAuth values fall back to header-token auth, the same as 3.
            switch (dataSource.TypeAuth)
            {
                //Bearer Token
                case 1:
                    result = await ConsumeApiWithBearerToken.CallConsumeApi(dataSource, url, paramsGetList);
                    break;

                //Basic Authentication
                case 2:
                    result = await ConsumeApiWithBasicAuth.CallConsumeApi(dataSource, url, paramsGetList);
                    break;

                //Token
                case 3:
                    result = await ConsumeApiWithTokenAuth.CallConsumeApi(dataSource, url, paramsGetList);
                    break;
                default:
                    result = await ConsumeApiWithTokenAuth.CallConsumeApi(dataSource, url, paramsGetList);
                    break;
            }

            if (result.IsSuccess)
            {
                try
                {
                    var convert = new ExpandoObjectConverter();
                    // A JSON array becomes a list of ExpandoObjects; a single object fails here
                    // and is retried below as a list of that one row.
                    return JsonConvert.DeserializeObject<IEnumerable<ExpandoObject>>(result.ApiData, convert);
                }
                catch(Exception)
                {
                    var responseObject = JsonConvert.DeserializeObject<ExpandoObject>(result.ApiData, new ExpandoObjectConverter());
                    return new List<ExpandoObject> { responseObject };
                }
            }
            else
            {
                // On failure the error body, or the status message when there is none, is thrown
                // as the error, so the caller reports it and never takes it for data.
                throw new InvalidOperationException(string.IsNullOrEmpty(result.ApiData) ? result.ReturnMessage : result.ApiData);
            }
        }
    }
}
