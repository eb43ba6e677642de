/*
 * Carries a call outcome: a success flag, an integer status code, and message and data as strings.
 */
using Newtonsoft.Json;

namespace ProviderApi.DTO
{
    public class ApiResponseDTO
    {
        public bool IsSucess { get; set; }
        public int StatusCode { get; set; }
        public string ReturnMessage { get; set; }
        public string ApiData { get; set; }
    }
}
