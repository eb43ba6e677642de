namespace Domain.Classes
{
    /// <summary>
    /// A named permission rule and whether it is enabled.
    /// </summary>
    public class PermissionRule : Entity
    {
        /// <summary>
        /// Description of the rule to be  used.
        /// </summary>
        public string Rule { get; set; }

        /// <summary>
        /// Screen rule status.
        /// </summary>
        public bool Status { get; set; }
    }
}
