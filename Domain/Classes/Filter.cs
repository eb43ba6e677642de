namespace Domain.Classes
{
    /// <summary>
    /// A query filter field, holding its data type, default value and whether it may be left out.
    /// </summary>
    public class Filter : Entity
    {
        /// <summary>
        /// Field tag
        /// </summary>
        public string Label { get; set; }
        /// <summary>
        /// Field alias
        /// </summary>
        public string Alias { get; set; }
        /// <summary>
        /// Field data type
        /// </summary>
        public string DataType { get; set; }
        /// <summary>
        /// Filter's preset value
        /// </summary>
        public string DefaultValue { get; set; }
        /// <summary>
        /// Indicates wether the field is optional in presentation displaying
        /// </summary>
        public bool IsOptional { get; set; }

    }
}
