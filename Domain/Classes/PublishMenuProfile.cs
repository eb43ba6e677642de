namespace Domain.Classes
{
    /// <summary>
    /// Grants one profile access to a published menu node.
    /// </summary>
    public class PublishMenuProfile : Entity
    {
        /// <summary>
        /// Profile that will be have access to the menu
        /// </summary>
        public Profile Profile { get; set; }
    }
}
