/*
 * Holds a column name and a data type name as two settable strings.
 */
namespace Domain.DTO
{
    public class QueryFieldsDTO
    {
        public string ColumnName { get; set; }
        public string DataType { get; set; }
    }
}
