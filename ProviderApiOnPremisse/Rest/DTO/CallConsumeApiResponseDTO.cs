/*
 * Outcome of one remote call: IsSuccess picks the branch, and ApiData holds the reply body or
 * error text.
 */
namespace ProviderApiOnPremisse.Rest.DTO
{
    public class CallConsumeApiResponseDTO
    {
        public bool IsSuccess { get; set; }
        public int StatusCode { get; set; }
        public string? ReturnMessage { get; set; }
        public string? ApiData { get; set; }
    }
}
