namespace Domain.Classes
{
    /// <summary>
    /// One result column of a query and its data type.
    /// </summary>
    public class QueryFields : Entity
    {
        /// <summary>
        /// Name of the column in the query result.
        /// </summary>
        public string ColumnName { get; set; }
        /// <summary>
        /// Data type of the respective result column.
        /// </summary>
        public string DataType { get; set; }
    }
}
