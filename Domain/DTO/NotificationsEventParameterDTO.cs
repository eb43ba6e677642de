/*
 * Describes one event parameter: its label, its data type and its value as text.
 */
namespace Domain.DTO
{
    public class NotificationsEventParameterDTO
    {
        public string Label { get; set; }
        public string DataType { get; set; }
        public string Value { get; set; }
    }
}
