/*
 * One chart point, made of a name and a decimal value.
 */
namespace Domain.DTO
{
    public class PresentationChartSingleDataDTO
    {
        public string Name { get; set; }
        public decimal Value { get; set; }
    }
}
