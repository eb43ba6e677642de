/*
 * Holds one parameter as nullable name, value and type strings.
 */
using System;

namespace ProviderApi.DTO
{
    public class ApiGetParam
    {
        public string? Name { get; set; }
        public string? Value { get; set; }
        public string? Type { get; set; }
    }
}
