/*
 * Holds one string Value, with no other data or behaviour.
 */
namespace ProviderApiOnPremisse.Rest
{
    public class DataSetValueItem
    {
        public string Value { get; set; }
    }
}
