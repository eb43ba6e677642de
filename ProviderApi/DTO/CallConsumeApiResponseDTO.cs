/*
 * Carries a success flag, an integer status code, and message and data strings that may be null.
 */
using Newtonsoft.Json;

namespace ProviderApi.DTO
{
    public class CallConsumeApiResponseDTO
    {
        public bool IsSuccess { get; set; }
        public int StatusCode { get; set; }
        public string? ReturnMessage { get; set; }
        public string? ApiData { get; set; }
    }
}
